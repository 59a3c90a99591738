/*
 * Observable list of the rows for trades waiting for shipment, bound by the panorama page. The
 * parameterless constructor adds three empty rows in the design tool only, and the other two
 * constructors copy an existing list or sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TaoWPCode;
using API.Domain;

namespace TaoWP.ViewModel
{
    public class PanoramaPageWaitSends : ObservableCollection<PanoramaPageWaitSendViewModel>
    {
        public PanoramaPageWaitSends()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                for (int i = 0; i < 3; i++)
                {
                    Add(new PanoramaPageWaitSendViewModel());
                }
            }
        }
        public PanoramaPageWaitSends(List<PanoramaPageWaitSendViewModel> viewModels)
            : base(viewModels) { }
        public PanoramaPageWaitSends(IEnumerable<PanoramaPageWaitSendViewModel> collection)
           : base(collection) { }
    }
}
