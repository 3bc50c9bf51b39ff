//------------------------------------------------------------------------------
// Client of Fenlefen AB's SOAP web service, in the form a service reference named
// Fenlefen generates, holding only the members that TelraNix calls.
//------------------------------------------------------------------------------

namespace TelraNix.Fenlefen
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="Fenlefen.Service1Soap")]
    public interface Service1Soap
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendFile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        int SendFile(string key, byte[] file, string fileName);
    }

    public partial class Service1SoapClient : System.ServiceModel.ClientBase<TelraNix.Fenlefen.Service1Soap>, TelraNix.Fenlefen.Service1Soap
    {
        public Service1SoapClient()
        {
        }

        public int SendFile(string key, byte[] file, string fileName)
        {
            return base.Channel.SendFile(key, file, fileName);
        }
    }
}
