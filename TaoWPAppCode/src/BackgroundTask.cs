/*
 * Keeps the app's one periodic background agent registered with the phone scheduler to match the
 * user's background setting. The constructor caches any registration already present. Start then
 * either re-registers the task with a fresh expiry or removes it, and both paths keep the cached
 * field in step with the scheduler. Registration failures show a message box and give a false
 * result instead of throwing.
 */
using System;
using System.Diagnostics;
using Microsoft.Phone.Scheduler;
using System.Windows;
using TaoWPCode;
using TaoWPCode.Tile;
using API.Domain;

namespace TaoWPAppCode
{
    public class BackgroundTask
    {
        /// <summary>
        /// Name under which the task is added, found and removed.
        /// </summary>
        private const string PeriodicTaskName = "TaoWPPeriodic";

        private PeriodicTask periodicTask;

        public BackgroundTask()
        {
            periodicTask = ScheduledActionService.Find(PeriodicTaskName) as PeriodicTask;
        }

        public bool Start(object param)
        {
            if (Setting.GetSetting().IsBackground)
            {
                return EnableTask(PeriodicTaskName, "TaoWP");
            }
            else
            {
                DisableTask(PeriodicTaskName);
                return false;
            }
        }

        private bool EnableTask(string taskName, string description)
        {
            var task = periodicTask;
            bool exists = task != null;
            if (!exists)
            {
                task = new PeriodicTask(taskName);
            }
            task.Description = description;
            // Each successful call moves expiry ten days past now, so the agent keeps running only
            // if Start is called again within that window.
            task.ExpirationTime = DateTime.Now.AddDays(10);
            bool ret = false;
            if (exists)
            {
                // The scheduler refuses to add a name it already holds, so the old registration is
                // removed before the new one is added.
                ScheduledActionService.Remove(taskName);
            }
            ret = SafeAddScheduledAction(task);
            // Kept for the next call on this instance only while the scheduler holds it.
            periodicTask = ret ? task : null;
            // Under a debugger the agent is launched after five seconds for testing; a failed
            // launch is ignored and does not change the result.
            if (Debugger.IsAttached)
            {
                try
                {
                    ScheduledActionService.LaunchForTest(task.Name, TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {

                }
            }
            return ret;
        }

        private bool SafeAddScheduledAction(PeriodicTask t)
        {
            try
            {
                ScheduledActionService.Add(t);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                // Only these two scheduler messages get a tailored prompt; any other
                // InvalidOperationException falls through to the final false without telling the
                // user.
                if (ex.Message.Contains("BNS Error: The action is disabled"))
                {
                    MessageBox.Show("TaoWP的后台已经被用户禁止，请在系统的设置中将其打开后重试。");
                    return false;
                }
                if (ex.Message.Contains("BNS Error: The maximum number of ScheduledActions of this type have already been added."))
                {
                    MessageBox.Show("系统后台数量已经达到最大值，请在系统的设置中修改后重试。");
                    return false;
                }
            }
            catch (SchedulerServiceException)
            {
                MessageBox.Show("系统后台未启动");
                return false;
            }
            return false;
        }

        private void DisableTask(string taskName)
        {
            // When nothing is cached, or the cached task has this name, the task is looked up in
            // the scheduler by name and stored in the field.
            var task = periodicTask != null && periodicTask.Name != taskName ? periodicTask : periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;
            if (task != null)
            {
                ScheduledActionService.Remove(task.Name);
                periodicTask = null;
            }
        }

        public void DisableTask()
        {
            DisableTask(PeriodicTaskName);
        }
    }
}
