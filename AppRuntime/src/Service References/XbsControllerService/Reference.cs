/*
 * Client of the support web service that takes a report (SOAP 1.1, one operation). Its address is
 * the App.config endpoint, or the setting APPRUNTIME_SERVICEURL where set.
 */
namespace XSplitLogReporter.XbsControllerService
{
    using System.ServiceModel;

    /// <summary>
    /// WCF matches ConfigurationName to the contract of the endpoint in App.config, and Namespace
    /// goes into the SOAP messages.
    /// </summary>
    [ServiceContract(Namespace = "urn:XbsController", ConfigurationName = "XbsControllerService.XbsControllerPortType")]
    public interface XbsControllerPortType
    {
        /// <summary>
        /// ReplyAction "*" accepts a reply with any action.
        /// </summary>
        [OperationContract(Action = "urn:XbsController#logdbgview3", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        string logdbgview3(string email, string hash, string content, string description);
    }

    public interface XbsControllerPortTypeChannel : XbsControllerPortType, IClientChannel
    {
    }

    public partial class XbsControllerPortTypeClient : ClientBase<XbsControllerPortType>, XbsControllerPortType
    {
        public XbsControllerPortTypeClient()
        {
            // An environment variable of this name comes before the App.config app setting.
            string url = App.Runtime.SyncPaths.Setting("APPRUNTIME_SERVICEURL", null);
            // When the value is empty or absent, the App.config address stays.
            if (!string.IsNullOrEmpty(url))
            {
                this.Endpoint.Address = new EndpointAddress(url);
            }
        }

        public string logdbgview3(string email, string hash, string content, string description)
        {
            // Channel opens the factory on first use, after which the address can no longer
            // change, so the constructor sets it first.
            return base.Channel.logdbgview3(email, hash, content, description);
        }
    }
}
