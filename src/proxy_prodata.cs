/*
 * SOAP client for a remote NFS-e service whose four operations share one shape. Two strings go in
 * as header and data elements inside a wrapper element, and one string comes back in the outputXML
 * element. XML messages therefore travel as escaped text, not as nested elements.
 */
namespace proxy_prodata {
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;

	// cliente SOAP 1.1 (document/literal, wrapped) do web service da Prodata
	[WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://services.nfse")]
	public class NfseWSService : SoapHttpClientProtocol {
		/// <summary>
		/// An empty action string sends an empty SOAPAction header. The request and response
		/// wrapper names given here must match what the service expects exactly.
		/// </summary>
		[SoapDocumentMethod("", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://services.nfse", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://services.nfse")]
		[return: XmlElement("outputXML")]
		public string RecepcionarLoteRps(string nfseCabecMsg, string nfseDadosMsg)
		{
			// Invoke finds the attributed method by this name and posts to the inherited Url
			// property. It returns the results with the return value first, hence [0].
			return (string)this.Invoke("RecepcionarLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
		}

		[SoapDocumentMethod("", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://services.nfse", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://services.nfse")]
		[return: XmlElement("outputXML")]
		public string ConsultarLoteRps(string nfseCabecMsg, string nfseDadosMsg)
		{
			return (string)this.Invoke("ConsultarLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
		}

		[SoapDocumentMethod("", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://services.nfse", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://services.nfse")]
		[return: XmlElement("outputXML")]
		public string ConsultarNfsePorRps(string nfseCabecMsg, string nfseDadosMsg)
		{
			return (string)this.Invoke("ConsultarNfsePorRps", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
		}

		[SoapDocumentMethod("", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://services.nfse", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://services.nfse")]
		[return: XmlElement("outputXML")]
		public string CancelarNfse(string nfseCabecMsg, string nfseDadosMsg)
		{
			return (string)this.Invoke("CancelarNfse", new object[] { nfseCabecMsg, nfseDadosMsg })[0];
		}
	}
}
