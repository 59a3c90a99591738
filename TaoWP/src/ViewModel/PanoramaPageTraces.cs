/*
 * Observable collection of PanoramaPageTraceViewModel items. Inside the design tool the
 * parameterless constructor fills it with three default items, while the other two constructors
 * copy the given list or sequence.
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
    public class PanoramaPageTraces : ObservableCollection<PanoramaPageTraceViewModel>
    {
        public PanoramaPageTraces()
            : base()
        {
            // Outside the designer no placeholder items are added.
            if (DesignerProperties.IsInDesignTool)
            {
                for (int i = 0; i < 3; ++i)
                {
                    Add(new PanoramaPageTraceViewModel());
                }
            }
        }

        public PanoramaPageTraces(List<PanoramaPageTraceViewModel> viewModels)
            : base(viewModels)
        {

        }

        public PanoramaPageTraces(IEnumerable<PanoramaPageTraceViewModel> collection)
            : base(collection)
        {
            
        }
    }
}
