/*
 * Picks the chat cell for each request comment. Incoming comments get the IncomingViewCell
 * template and all others the OutgoingViewCell template, both built once in the constructor and
 * reused.
 */
using Solmedex.Model.Tables;
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate incomingDataTemplate;
        private readonly DataTemplate outgoingDataTemplate;

        public MyDataTemplateSelector()
        {
            this.incomingDataTemplate = new DataTemplate(typeof(IncomingViewCell));
            this.outgoingDataTemplate = new DataTemplate(typeof(OutgoingViewCell));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var messageVm = item as Req_RequestComment;
            // Items that are not Req_RequestComment get no template.
            if (messageVm == null)
            return null;
            
            return messageVm.IsIncoming ? incomingDataTemplate : outgoingDataTemplate;
        }
    }
}
