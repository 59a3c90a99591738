/*
 * Observable collection of PanoramaPageStepInfoViewModel items. The parameterless constructor adds
 * three default items only inside the design tool, and the other constructors copy the given
 * items.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TaoWP.ViewModel
{
    public class PanoramaPageStepInfos : ObservableCollection<PanoramaPageStepInfoViewModel>
    {
        public PanoramaPageStepInfos()
            : base()
        {
            // At run time the collection starts empty.
            if (DesignerProperties.IsInDesignTool)
            {
                for (int i = 0; i < 3; ++i)
                {
                    Add(new PanoramaPageStepInfoViewModel());
                }
            }
        }

        public PanoramaPageStepInfos(List<PanoramaPageStepInfoViewModel> viewModels)
            : base(viewModels)
        {

        }

        public PanoramaPageStepInfos(IEnumerable<PanoramaPageStepInfoViewModel> collection)
            : base(collection)
        {

        }
    }
}
