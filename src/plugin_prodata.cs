/*
 * Adapts ABRASF-layout NFS-e requests to one municipal SOAP service and back. Each public Beltaro
 * method maps the nfsetipos request into nfse_prodata classes through a Converte method,
 * serializes it with XmlSerializer, signs it when a certificate is given, validates it against
 * nfse_prodata.xsd and calls proxy_prodata.NfseWSService with the fixed CABECALHO. It then
 * deserializes the reply, maps it back and returns XML text through the ref resposta parameter.
 * ConverteNfse and the two message-list helpers are shared by the response converters. When a lot
 * submission is answered with MensagemRetorno elements, a locally built protocol of the form
 * serie.numero is returned and an error consultation is written to the lotes folder;
 * BeltaroConsultarLoteRps reads that file back whenever the protocol it receives contains a dot.
 */
namespace plugins {
	using System;
	using nfsecomum;
	using nfsetipos;

	/// <summary>
	/// Implements IPluginSolucao. No value a method stores on the instance is read by another
	/// method, so each call depends only on its arguments, the process-wide ServicePointManager
	/// settings it changes and the files under lotes.
	/// </summary>
	public class plugin_prodata : IPluginSolucao {
		/// <summary>
		/// Reported by Versao; VERSAO below only tags log lines, so changing one leaves the other
		/// as it is.
		/// </summary>
		private const string VERSAONOVA = "6";
		private const string VERSAO = "v6 06/07/2022";
		/// <summary>
		/// Target namespace given to ValidadorXml.ValidaXML together with nfse_prodata.xsd before
		/// each request is sent; the hand-built replies in BeltaroEnviarLoteRps use the same URI as
		/// their xmlns.
		/// </summary>
		private const string NAMESPACE = "http://www.abrasf.org.br/nfse.xsd";
		/// <summary>
		/// Header XML sent as the first argument of every proxy call, with the request body as the
		/// second. It is a fixed string, so its versao and versaoDados stay 1.00 whatever versao
		/// the lot carries.
		/// </summary>
		private const string CABECALHO = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse.xsd\" versao=\"1.00\"><versaoDados>1.00</versaoDados></cabecalho>";
		private string protocolo;

		/// <summary>
		/// Returns VERSAONOVA through the ref parameter; the caller supplies the variable and only
		/// its value is replaced.
		/// </summary>
		public void Versao(ref string versao)
		{
			versao = VERSAONOVA;
		}

		/// <summary>
		/// Fills both ref parameters with fixed endpoints. Both are plain http, so when a caller
		/// passes one of them on, the https test in the send methods never attaches the client
		/// certificate, and the certificate then matters only where a method signs the XML.
		/// </summary>
		public void RetornaURLs(ref string producao, ref string homologacao)
		{
			producao = @"http://online.MUNICIPIO.com.br/prodataws/services/NfseWSService";
			homologacao = @"http://homologacao.MUNICIPIO.com.br/prodataws/services/NfseWSService";
		}

		private static bool ValidaCertificado(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			Log.WriteLine("Validando certificado: " + certificate.GetName());
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}
		
		/// <summary>
		/// Submits a lot: converts envio, serializes it, signs each Rps and then the LoteRps,
		/// validates, calls RecepcionarLoteRps and returns an EnviarLoteRpsResposta in the ABRASF
		/// layout. When the reply holds MensagemRetorno elements, the service's own answer is not
		/// returned; a synthetic response with a serie.numero protocol is built instead, and a
		/// ConsultarLoteRpsResposta with the errors is saved to disk under that protocol for
		/// BeltaroConsultarLoteRps to read later. In that case envio.ComplementoRps and ListaRps
		/// must each have at least one element.
		/// </summary>
		public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
		{
			Log.WriteLine("plugin_prodata BeltaroEnviarLoteRps " + VERSAO);

			// converte para o layout dessa prefeitura
			var envio2 = ConverteEnviarLoteRpsEnvio(envio);

			// cria o XML de envio
			var stream = new System.IO.MemoryStream(512000);
			// The serializer is built for the municipal root type, so envio2 becomes the municipal
			// XML. The 512000 passed to MemoryStream is only its starting capacity; larger
			// documents still fit because the stream grows.
			var ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.EnviarLoteRpsEnvio));
			ser.Serialize(stream, envio2);
			// Serialize leaves the position at the end of the stream; without seeking back to 0
			// the Read below would return no bytes and LoadXml would fail on the result.
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			var bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			var envioOriginalString = System.Text.Encoding.UTF8.GetString(bytes);
			Log.WriteLine("ENVIO convertido\r\n" + envioOriginalString);
			var xml = new System.Xml.XmlDocument();
			// Parsed into a DOM because AssinadorXml and ValidadorXml work on an XmlDocument
			// passed by reference, not on the string.
			xml.LoadXml(envioOriginalString);

			// assina o XML com certificado
			if (certificado != null) {
				Log.WriteLine("certificado versao:" + certificado.Version);
				Log.WriteLine("certificado expira:" + certificado.GetExpirationDateString());
				// Each Rps is signed before LoteRps because the lot element encloses the Rps
				// elements; signing the lot first and then adding Rps signatures would change
				// content the lot signature already covers. Both calls are skipped when no
				// certificate is given, and the document is then sent unsigned.
				AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref xml);
				AssinadorXml.AssinaXML(certificado, "LoteRps", "Id", null, ref xml);
			}
			// The string is rebuilt from the DOM so that the signatures added above are what gets
			// logged and sent; without a certificate this is simply the unsigned document
			// reparsed.
			envioOriginalString = xml.OuterXml;		
			Log.WriteLine("ENVIO assinado\r\n" + envioOriginalString);

			// valida o XML contra o xsd
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_prodata.xsd", xml);

			// chama o web service
			var _nfseWSService = new proxy_prodata.NfseWSService();
			_nfseWSService.Url = url;
			// Both ServicePointManager settings are static and apply to every later HTTP request
			// in the process, not only to this proxy; each method that calls the service sets them
			// again before its call.
			System.Net.ServicePointManager.Expect100Continue = false;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
			// The client certificate is attached only for https URLs; for http the transport
			// carries no certificate. The same certificado object used for signing is reused here.
			if (url.StartsWith("https")) {
				_nfseWSService.ClientCertificates.Add(certificado);
			}
			// RecepcionarLoteRps takes the header and the signed XML as strings and returns the
			// reply as a string, which is logged before any parsing so a malformed reply is still
			// recorded.
			var retornoOriginalString = _nfseWSService.RecepcionarLoteRps(plugin_prodata.CABECALHO, envioOriginalString);
			Log.WriteLine("RESPOSTA\r\n" + retornoOriginalString);

			// converte o resultado para o layout do abrasf
			var xml2 = new System.Xml.XmlDocument();
			xml2.LoadXml(retornoOriginalString);
			var msgErro = "";
			// Searches for MensagemRetorno in any namespace anywhere in the reply. One match is
			// enough to take the error path, even if the reply also carries a protocol.
			var listaMensagem = xml2.GetElementsByTagName("MensagemRetorno", "*");
			if (listaMensagem != null && listaMensagem.Count > 0) {
				var mensagemErroTotal = listaMensagem[0].FirstChild.Value;
				var mensagemRetorno = xml2.GetElementsByTagName("MensagemRetorno", "*");
				Log.WriteLine("MensagemRetorno:" + mensagemRetorno.Count + "|" + mensagemRetorno[0].InnerText);

				// processa a lista
				if (mensagemRetorno != null && mensagemRetorno.Count > 0) {
					// Each MensagemRetorno becomes one escaped block appended to msgErro, in the
					// order the reply lists them.
					for (int k = 0; k < mensagemRetorno.Count; k++) {
						var erro = mensagemRetorno[k];
						Log.WriteLine("erro:" + erro.InnerText);
						var cod = "";
						var msg = "";
						var corr = "";
						// Children are matched by LocalName, so a namespace prefix in the reply
						// does not matter. A missing Codigo, Mensagem or Correcao leaves an empty
						// string, and when a child name repeats, the last one wins.
						foreach (System.Xml.XmlNode node in erro.ChildNodes) {
							if (node.LocalName.Equals("Codigo")) cod = node.InnerText;
							else if (node.LocalName.Equals("Mensagem")) msg = node.InnerText;
							if (node.LocalName.Equals("Correcao")) corr = node.InnerText;
						}
						// SecurityElement.Escape replaces ampersands, angle brackets, quotes and
						// apostrophes so error text from the service cannot break the XML being
						// assembled, e.g. Valor < 0 becomes Valor &lt; 0.
						msgErro = msgErro + "<MensagemRetorno>" + "<Codigo>" + System.Security.SecurityElement.Escape(cod) + "</Codigo><Mensagem>" + System.Security.SecurityElement.Escape(msg) + "</Mensagem>" + "<Correcao>" + System.Security.SecurityElement.Escape(corr) + "</Correcao>" + "</MensagemRetorno>";
					}
				}

				// monta a resposta
				var protocoloRps = envio.ComplementoRps[0].IdentificacaoRps.Serie + "." + envio.ComplementoRps[0].IdentificacaoRps.Numero;
				// The protocol is the Serie and Numero of the first ComplementoRps joined by a
				// dot, e.g. Serie A and Numero 15 give A.15; the dot is what
				// BeltaroConsultarLoteRps later uses to tell a local protocol from one issued by
				// the service. DataRecebimento is the emission date of the first RPS, formatted
				// without a time zone.
				resposta = "<EnviarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">"
					+ "<NumeroLote>"+envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote+"</NumeroLote>"
					+ "<DataRecebimento>"+envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss")+"</DataRecebimento>"
					+ "<Protocolo>" + System.Security.SecurityElement.Escape(protocoloRps) + "</Protocolo>"
					+ "</EnviarLoteRpsResposta>";

				// The stored consultation carries Situacao 3, the value
				// ConverteEnviarLoteRpsSincronoResposta also sets whenever a reply is a message
				// list, with the escaped messages inside ListaMensagemRetorno.
				var cRetorno = "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>3</Situacao><ListaMensagemRetorno>" + msgErro + "</ListaMensagemRetorno></ConsultarLoteRpsResposta>";
				// The file key is the lot's CpfCnpj value, a dot and the protocol, e.g. a CpfCnpj
				// of 123 and protocol A.15 give 123.A.15. BeltaroConsultarLoteRps rebuilds the key
				// from the Prestador CpfCnpj of the query, so both must carry the same digits for
				// the file to be found.
				var chave = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item + "." + protocoloRps;
				// An earlier file with the same key is overwritten, so resubmitting a lot whose
				// first RPS has the same serie and numero replaces the stored errors.
				GravaRetornoConsultarLote(cRetorno,chave);
			}
			else {
				// converte o resultado para o layout do abrasf
				stream = new System.IO.MemoryStream(512000);
				// Success path: the reply text is copied into a fresh stream for XmlSerializer,
				// and Deserialize throws if the root element is not the municipal
				// EnviarLoteRpsResposta.
				bytes = System.Text.Encoding.UTF8.GetBytes(retornoOriginalString);
				stream.Write(bytes, 0, bytes.Length);
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				var ser2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.EnviarLoteRpsResposta));
				var resposta2 = (nfse_prodata.EnviarLoteRpsResposta)ser2.Deserialize(stream);
				// Maps the municipal response to the ABRASF type, which is then serialized back to
				// a string with the same stream steps used for the request.
				var original = this.ConverteEnviarLoteRpsResposta(resposta2);

				// converte para String
				stream = new System.IO.MemoryStream(512000);
				// The output string is produced by the ABRASF serializer, so the caller receives
				// nfsetipos element names even though the service answered in the municipal
				// layout.
				ser = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.EnviarLoteRpsResposta));
				ser.Serialize(stream, original);
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				bytes = new byte[stream.Length];
				stream.Read(bytes, 0, (int)stream.Length);
				resposta = System.Text.Encoding.UTF8.GetString(bytes);
			}
		}
		
		/// <summary>
		/// Same pipeline as BeltaroEnviarLoteRps, but the reply is always deserialized as
		/// EnviarLoteRpsSincronoResposta and returned as a ConsultarLoteRpsResposta, so the caller
		/// gets a situation plus either messages or the issued NFS-e in one call. There is no
		/// local-protocol or file step here.
		/// </summary>
		public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
		{
			Log.WriteLine("plugin_prodata BeltaroEnviarLoteRpsSincrono " + VERSAO);

			// converte para o layout dessa prefeitura
			var envio2 = ConverteEnviarLoteRpsEnvio(envio);

			// cria o XML de envio
			var stream = new System.IO.MemoryStream(512000);
			var ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.EnviarLoteRpsEnvio));
			ser.Serialize(stream, envio2);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			var bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			// The request is serialized with the EnviarLoteRpsEnvio type and its root is renamed
			// by text replacement: Replace changes every occurrence of that word, opening and
			// closing tags alike, and would also change it anywhere else in the text. The rename
			// happens before LoadXml, so the signatures are computed over the renamed document.
			var envioOriginalString = System.Text.Encoding.UTF8.GetString(bytes).Replace("EnviarLoteRpsEnvio", "EnviarLoteRpsSincronoEnvio");
			Log.WriteLine("ENVIO convertido\r\n" + envioOriginalString);
			var xml = new System.Xml.XmlDocument();
			xml.LoadXml(envioOriginalString);

			// assina o XML com certificado
			if (certificado != null) {
				AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref xml);
				AssinadorXml.AssinaXML(certificado, "LoteRps", "Id", null, ref xml);
			}
			envioOriginalString = xml.OuterXml;		
			Log.WriteLine("ENVIO assinado\r\n" + envioOriginalString);

			// valida o XML contra o xsd
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_prodata.xsd", xml);

			// chama o web service
			var _nfseWSService = new proxy_prodata.NfseWSService();
			_nfseWSService.Url = url;
			System.Net.ServicePointManager.Expect100Continue = false;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
			if (url.StartsWith("https")) {
				_nfseWSService.ClientCertificates.Add(certificado);
			}
			// The renamed envelope is posted through RecepcionarLoteRps, the same proxy operation
			// BeltaroEnviarLoteRps uses.
			var retornoOriginalString = _nfseWSService.RecepcionarLoteRps(plugin_prodata.CABECALHO, envioOriginalString);
			Log.WriteLine("RESPOSTA\r\n" + retornoOriginalString);

			// converte o resultado para o layout do abrasf
			stream = new System.IO.MemoryStream(512000);
			bytes = System.Text.Encoding.UTF8.GetBytes(retornoOriginalString);
			stream.Write(bytes, 0, bytes.Length);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			var ser2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.EnviarLoteRpsSincronoResposta));
			// Deserialize throws if the service answers with a root other than
			// EnviarLoteRpsSincronoResposta, so a reply in another shape surfaces as an exception
			// rather than as a message list.
			var resposta2 = (nfse_prodata.EnviarLoteRpsSincronoResposta)ser2.Deserialize(stream);
			var original = this.ConverteEnviarLoteRpsSincronoResposta(resposta2, retornoOriginalString);

			// converte para String
			stream = new System.IO.MemoryStream(512000);
			// The converted value is a ConsultarLoteRpsResposta, so it is serialized with that
			// type and the caller receives a consultation document even though it asked to send a
			// lot.
			ser = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarLoteRpsResposta));
			ser.Serialize(stream, original);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			resposta = System.Text.Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Queries a lot. A protocol without a dot is treated as one issued by the service and goes
		/// through the convert, validate, call, date-cut and convert-back path; a protocol with a
		/// dot is the local one built by BeltaroEnviarLoteRps and is answered from the saved file
		/// without any network call. No signing is done here, so certificado only matters for https
		/// URLs.
		/// </summary>
		public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
		{
			Log.WriteLine("plugin_prodata BeltaroConsultarLoteRps " + VERSAO);
			if (envio.ConsultarLoteRpsEnvio.Protocolo.Contains(".") == false) { 
				// converte para o layout dessa prefeitura
				nfse_prodata.ConsultarLoteRpsEnvio envio2 = this.ConverteConsultarLoteRpsEnvio(envio);

				// cria o XML de envio
				System.IO.Stream stream = new System.IO.MemoryStream(512000);
				System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.ConsultarLoteRpsEnvio));
				ser.Serialize(stream, envio2);
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				byte[] bytes = new byte[stream.Length];
				stream.Read(bytes, 0, (int)stream.Length);
				string envioOriginalString = System.Text.Encoding.UTF8.GetString(bytes);			
				Log.WriteLine("ENVIO convertido\r\n" + envioOriginalString);
				System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
				xml.LoadXml(envioOriginalString);

				// valida o XML contra o xsd
				ValidadorXml.ValidaXML(NAMESPACE, "nfse_prodata.xsd", xml);

				// chama o web service
				proxy_prodata.NfseWSService _nfseWSService = new proxy_prodata.NfseWSService();
				_nfseWSService.Url = url;
				System.Net.ServicePointManager.Expect100Continue = false;
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
				if (url.StartsWith("https")) {
					_nfseWSService.ClientCertificates.Add(certificado);
				}
				// ConsultarLoteRps returns the reply as text, which is edited as a string before
				// it is deserialized.
				string retornoOriginalString = _nfseWSService.ConsultarLoteRps(plugin_prodata.CABECALHO, envioOriginalString);
				Log.WriteLine("RESPOSTA\r\n" + retornoOriginalString);

				// corrige a data no retorno
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				document.LoadXml(retornoOriginalString);
				// The text of the first Competencia element is cut to its first ten characters
				// before deserialization, e.g. 2022-07-06T00:00:00 becomes 2022-07-06. Replace
				// then changes every identical occurrence, a prefixed tag such as ns:Competencia
				// is not matched by the search string, and text shorter than ten characters makes
				// Substring throw.
				System.Xml.XmlNodeList elemList = document.GetElementsByTagName("Competencia", "*");
				if (elemList != null && elemList.Count > 0)
					retornoOriginalString = retornoOriginalString.Replace("<Competencia>" + elemList[0].InnerText, "<Competencia>" + elemList[0].InnerText.Substring(0, 10));
				
				// converte o resultado para o layout do abrasf
				stream = new System.IO.MemoryStream(512000);
				bytes = System.Text.Encoding.UTF8.GetBytes(retornoOriginalString);
				stream.Write(bytes, 0, bytes.Length);
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.ConsultarLoteRpsResposta));
				nfse_prodata.ConsultarLoteRpsResposta resposta2 = (nfse_prodata.ConsultarLoteRpsResposta)ser.Deserialize(stream);
				// Deserializes the edited reply and maps it to the ABRASF type;
				// ConverteConsultarLoteRpsResposta picks its branch by the runtime type of Item.
				nfsetipos.ConsultarLoteRpsResposta original = this.ConverteConsultarLoteRpsResposta(resposta2);

				// converte para String
				stream = new System.IO.MemoryStream(512000);
				ser = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarLoteRpsResposta));
				ser.Serialize(stream, original);
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				bytes = new byte[stream.Length];
				stream.Read(bytes, 0, (int)stream.Length);
				resposta = System.Text.Encoding.UTF8.GetString(bytes);
			}
			else {
				// Local protocol: the key is rebuilt from the Prestador CpfCnpj and the protocol,
				// and the stored XML is returned as saved, with no deserialize or convert step. A
				// missing or unreadable file yields a code 99 message instead of an exception.
				resposta = LeArquivoConsultarloteRpsResposta(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, envio.ConsultarLoteRpsEnvio.Protocolo);			
			}
		}

		/// <summary>
		/// Looks up an NFS-e by its RPS identification. Follows the same path as the service branch
		/// of BeltaroConsultarLoteRps, including the Competencia cut, but calls ConsultarNfsePorRps
		/// and has no signing or local file step.
		/// </summary>
		public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
		{
			Log.WriteLine("plugin_prodata BeltaroConsultarNfseRps " + VERSAO);

			// converte para o layout dessa prefeitura
			nfse_prodata.ConsultarNfseRpsEnvio envio2 = this.ConverteConsultarNfseRpsEnvio(envio);

			// cria o XML de envio
			System.IO.Stream stream = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.ConsultarNfseRpsEnvio));
			ser.Serialize(stream, envio2);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			string envioOriginalString = System.Text.Encoding.UTF8.GetString(bytes);
			Log.WriteLine("ENVIO convertido\r\n" + envioOriginalString);
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.LoadXml(envioOriginalString);

			// valida o XML contra o xsd
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_prodata.xsd", xml);

			// chama o web service
			proxy_prodata.NfseWSService _nfseWSService = new proxy_prodata.NfseWSService();
			_nfseWSService.Url = url;
			System.Net.ServicePointManager.Expect100Continue = false;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
			if (url.StartsWith("https")) {
				_nfseWSService.ClientCertificates.Add(certificado);
			}
			string retornoOriginalString = _nfseWSService.ConsultarNfsePorRps(plugin_prodata.CABECALHO, envioOriginalString);
			Log.WriteLine("RESPOSTA\r\n" + retornoOriginalString);

			// corrige a data no retorno
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.LoadXml(retornoOriginalString);
			// Same cut as in BeltaroConsultarLoteRps, e.g. 2022-07-06T00:00:00 becomes 2022-07-06;
			// text shorter than ten characters makes Substring throw.
			System.Xml.XmlNodeList elemList = document.GetElementsByTagName("Competencia", "*");
			if (elemList != null && elemList.Count > 0)
				retornoOriginalString = retornoOriginalString.Replace("<Competencia>" + elemList[0].InnerText, "<Competencia>" + elemList[0].InnerText.Substring(0, 10));

			// converte o resultado para o layout do abrasf
			stream = new System.IO.MemoryStream(512000);
			bytes = System.Text.Encoding.UTF8.GetBytes(retornoOriginalString);
			stream.Write(bytes, 0, bytes.Length);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			// The municipal reply carries either a message list or a single CompNfse, and the
			// ABRASF response built from it mirrors that choice.
			ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.ConsultarNfseRpsResposta));
			nfse_prodata.ConsultarNfseRpsResposta resposta2 = (nfse_prodata.ConsultarNfseRpsResposta)ser.Deserialize(stream);
			nfsetipos.ConsultarNfseRpsResposta original = this.ConverteConsultarNfseRpsResposta(resposta2);

			// converte para String
			stream = new System.IO.MemoryStream(512000);
			ser = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarNfseRpsResposta));
			ser.Serialize(stream, original);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			resposta = System.Text.Encoding.UTF8.GetString(bytes);
			Log.WriteLine("RESPOSTA convertida\r\n" + retornoOriginalString);
		}

		public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
		{
			// Range queries are not sent to this service: the answer is whatever
			// Rotinas.OperacaoNaoImplementada returns for ConsultarNfseFaixa, produced without
			// contacting the service.
			resposta = Rotinas.OperacaoNaoImplementada("ConsultarNfseFaixa");
		}

		/// <summary>
		/// Cancels an NFS-e. Only InfPedidoCancelamento is signed, and unlike the lot methods the
		/// string is refreshed from the DOM only inside the signing branch; without a certificate
		/// the serialized text goes out unchanged.
		/// </summary>
		public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
		{
			Log.WriteLine("plugin_prodata BeltaroCancelarNfse " + VERSAO);

			// converte para o layout dessa prefeitura
			nfse_prodata.CancelarNfseEnvio envio2 = this.ConverteCancelarNfseEnvio(envio);

			// cria o XML de envio
			System.IO.Stream stream = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.CancelarNfseEnvio));
			ser.Serialize(stream, envio2);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			string envioOriginalString = System.Text.Encoding.UTF8.GetString(bytes);
			Log.WriteLine("ENVIO convertido\r\n" + envioOriginalString);
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.LoadXml(envioOriginalString);

			// assina o XML com certificado
			if (certificado != null) {
				AssinadorXml.AssinaXML(certificado, "InfPedidoCancelamento", "Id", null, ref xml);
				envioOriginalString = xml.OuterXml;
			}
			Log.WriteLine("ENVIO assinado\r\n" + envioOriginalString);

			// valida o XML contra o xsd
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_prodata.xsd", xml);

			// chama o web service
			proxy_prodata.NfseWSService _nfseWSService = new proxy_prodata.NfseWSService();
			_nfseWSService.Url = url;
			System.Net.ServicePointManager.Expect100Continue = false;
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
			if (url.StartsWith("https")) {
				_nfseWSService.ClientCertificates.Add(certificado);
			}
			// CancelarNfse returns text that is deserialized as CancelarNfseResposta;
			// ConverteCancelarNfseResposta then decides between messages and a confirmation.
			string retornoOriginalString = _nfseWSService.CancelarNfse(plugin_prodata.CABECALHO, envioOriginalString);
			Log.WriteLine("RESPOSTA\r\n" + retornoOriginalString);

			// converte o resultado para o layout do abrasf
			stream = new System.IO.MemoryStream(512000);
			bytes = System.Text.Encoding.UTF8.GetBytes(retornoOriginalString);
			stream.Write(bytes, 0, bytes.Length);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			ser = new System.Xml.Serialization.XmlSerializer(typeof(nfse_prodata.CancelarNfseResposta));
			nfse_prodata.CancelarNfseResposta resposta2 = (nfse_prodata.CancelarNfseResposta)ser.Deserialize(stream);
			nfsetipos.CancelarNfseResposta original = this.ConverteCancelarNfseResposta(resposta2);

			// converte para String
			stream = new System.IO.MemoryStream(512000);
			ser = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.CancelarNfseResposta));
			ser.Serialize(stream, original);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);
			resposta = System.Text.Encoding.UTF8.GetString(bytes);
			Log.WriteLine("RESPOSTA convertida\r\n" + retornoOriginalString);
		}

		// converte o layout abrasf para o layout dessa prefeitura
		public nfse_prodata.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(BeltaroEnviarLoteRpsEnvio orig)
		{
			// Builds the municipal lot from the ABRASF envelope field by field. ListaRps is sized
			// by QuantidadeRps, not by the source list length, so the source must hold at least
			// that many RPS; with QuantidadeRps 0 the lot goes out with an empty list.
			// ComplementoServicos is read only for RPS whose exigibilidade is 4, and
			// ItemListaServico is rewritten on orig itself, so the caller's object changes.
			nfse_prodata.EnviarLoteRpsEnvio ermr = new nfse_prodata.EnviarLoteRpsEnvio();
			ermr.LoteRps = new nfse_prodata.tcLoteRps();
			ermr.LoteRps.Id = orig.EnviarLoteRpsEnvio.LoteRps.Id;
			ermr.LoteRps.versao = orig.EnviarLoteRpsEnvio.LoteRps.versao;
			ermr.LoteRps.NumeroLote = orig.EnviarLoteRpsEnvio.LoteRps.NumeroLote;
			ermr.LoteRps.CpfCnpj = new nfse_prodata.tcCpfCnpj();
			// Cpf maps to Cpf and every other choice maps to Cnpj; the same rule is used for each
			// CpfCnpj in the outgoing converters.
			ermr.LoteRps.CpfCnpj.ItemElementName = orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
			ermr.LoteRps.CpfCnpj.Item = orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item;
			ermr.LoteRps.InscricaoMunicipal = orig.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal;
			ermr.LoteRps.QuantidadeRps = orig.EnviarLoteRpsEnvio.LoteRps.QuantidadeRps;
			ermr.LoteRps.ListaRps = new nfse_prodata.tcDeclaracaoPrestacaoServico[ermr.LoteRps.QuantidadeRps];
			for (int i = 0; i < ermr.LoteRps.QuantidadeRps; i++) {
				ermr.LoteRps.ListaRps[i] = new nfse_prodata.tcDeclaracaoPrestacaoServico();
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico = new nfse_prodata.tcInfDeclaracaoPrestacaoServico();

				// converte o bloco Rps
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps = new nfse_prodata.tcInfRps();
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Competencia = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Competencia;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico = new nfse_prodata.tcDadosServico();
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.Id = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.Id;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps = new nfse_prodata.tcIdentificacaoRps();
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Tipo = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Tipo;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.DataEmissao = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.DataEmissao;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.Status = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.Status;
				// RpsSubstituido is always left out, so substitution data in the source is not
				// sent.
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Rps.RpsSubstituido = null;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.RegimeEspecialTributacaoSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.RegimeEspecialTributacaoSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.RegimeEspecialTributacao = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.RegimeEspecialTributacao;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.IncentivoFiscal = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.IncentivoFiscal;

				// converte os valores
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores = new nfse_prodata.tcValoresDeclaracaoServico();
				// Each value is copied together with its Specified flag; XmlSerializer writes an
				// optional value element only when its Specified flag is true, so copying the
				// value without the flag would drop it from the XML.
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorDeducoes = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorDeducoes;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorDeducoesSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorDeducoesSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPisSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPisSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofinsSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofinsSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInssSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInssSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIrSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIrSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsllSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsllSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.OutrasRetencoes = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.OutrasRetencoes;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.OutrasRetencoesSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.OutrasRetencoesSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIss = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIss;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIssSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIssSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.Aliquota = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.Aliquota;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.AliquotaSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.AliquotaSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoIncondicionado = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoIncondicionado;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoIncondicionadoSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoIncondicionadoSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoCondicionado = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoCondicionado;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoCondicionadoSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoCondicionadoSpecified;

				// converte os outros campos do servico:
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.IssRetido = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.IssRetido;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ResponsavelRetencao = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ResponsavelRetencao;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ResponsavelRetencaoSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ResponsavelRetencaoSpecified;
				// A code without a dot in its third position is rewritten as two characters, a dot
				// and two characters, e.g. 0107 becomes 01.07, while 01.07 passes unchanged. The
				// code must have at least three characters for the test and four for the rewrite,
				// or Substring throws.
				if (orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico.Substring(2, 1) != ".") {
					var item1 = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico.Substring(0, 2);
					var item2 = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico.Substring(2, 2);
					orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico = item1 + "." + item2;
				}
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoCnaeSpecified = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoCnaeSpecified;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoCnae = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoCnae;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoTributacaoMunicipio = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoTributacaoMunicipio;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Discriminacao = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.Discriminacao;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoMunicipio = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoMunicipio;
				// A null country defaults to 1058; the tomador address step below reads this
				// value.
				if (orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais != null)
					ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais;
				else
					ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais = "1058";  // Brasil

				// Se a exigibilidade for dos tipos 1, 6 ou 7, precisa informar o município de incidência.
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS;
				// MunicipioIncidencia is reset first and flagged only for exigibilidade 1, 6 or 7,
				// taking the service's CodigoMunicipio, e.g. exigibilidade 6 with CodigoMunicipio
				// 1234567 sends MunicipioIncidencia 1234567; for other values the element is not
				// written.
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.MunicipioIncidenciaSpecified = false;
				if (orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS == 1 || orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS == 6 || orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS == 7) {
					ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.MunicipioIncidenciaSpecified = true;
					ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.MunicipioIncidencia = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoMunicipio;
				}

				// Se a exigibilidade for 4, o elemento CodigoPais recebe o código do pais informado no complemento do serviço
				if (orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.ExigibilidadeISS == 4) {
					// For exigibilidade 4 the country comes from the matching ComplementoServicos
					// entry when that is not null, overriding the value set above;
					// orig.ComplementoServicos must then have an entry at index i.
					if (orig.ComplementoServicos[i].Servico.CodigoPais != null) ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais = orig.ComplementoServicos[i].Servico.CodigoPais;
				}
				
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.NumeroProcesso = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.NumeroProcesso;

				// converte o Prestador
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador = new nfse_prodata.tcIdentificacaoPrestador();
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj = new nfse_prodata.tcCpfCnpj();
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.ItemElementName = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item;
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.InscricaoMunicipal = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Prestador.InscricaoMunicipal;

				// converte o Tomador
				if (orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Tomador != null) {
					// The tomador block is optional; when the source has none, the municipal
					// Tomador stays null and nothing of it is sent.
					ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Tomador = new nfse_prodata.tcDadosTomador();
					nfse_prodata.tcDadosTomador dsttm = ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Tomador;
					tcDadosTomador dttm = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Tomador;

					// converte a identificacao do tomador
					if (dttm.IdentificacaoTomador != null) {
						dsttm.IdentificacaoTomador = new nfse_prodata.tcIdentificacaoTomador();
						if (dttm.IdentificacaoTomador.CpfCnpj != null) {
							dsttm.IdentificacaoTomador.CpfCnpj = new nfse_prodata.tcCpfCnpj();
							dsttm.IdentificacaoTomador.CpfCnpj.ItemElementName = dttm.IdentificacaoTomador.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
							dsttm.IdentificacaoTomador.CpfCnpj.Item = dttm.IdentificacaoTomador.CpfCnpj.Item;
						}
						// A null or empty inscrição municipal is left out rather than sent as an
						// empty element.
						if (dttm.IdentificacaoTomador.InscricaoMunicipal != null && dttm.IdentificacaoTomador.InscricaoMunicipal != "") {
							dsttm.IdentificacaoTomador.InscricaoMunicipal = dttm.IdentificacaoTomador.InscricaoMunicipal;
						}
					}

					// converte a razao social do tomador
					if (dttm.RazaoSocial != null) {
						// razao social nao pode ser maior que 75 caracteres
						if (dttm.RazaoSocial.Length > 75) dsttm.RazaoSocial = dttm.RazaoSocial.Substring(0, 75); else dsttm.RazaoSocial = dttm.RazaoSocial;
					}

					// converte o endereco do tomador
					if (dttm.Endereco != null) {
						// Endereco.Endereco is read without a null check, so a tomador address
						// must carry it; texts longer than 80 characters keep their first 80, e.g.
						// a 95-character street is cut to 80.
						dsttm.Endereco = new nfse_prodata.tcEndereco();
						// endereco nao pode ser maior que 80 caracteres
						if (dttm.Endereco.Endereco.Length > 80) dsttm.Endereco.Endereco = dttm.Endereco.Endereco.Substring(0, 80); else dsttm.Endereco.Endereco = dttm.Endereco.Endereco;
						dsttm.Endereco.Numero = dttm.Endereco.Numero;
						if (dttm.Endereco.Complemento != null) {
							// complemento nao pode ser maior que 60 caracteres
							if (dttm.Endereco.Complemento.Length > 60) dsttm.Endereco.Complemento = dttm.Endereco.Complemento.Substring(0, 60); else dsttm.Endereco.Complemento = dttm.Endereco.Complemento;
						}
						// bairro nao pode ter mais que 30 caracteres
						if (dttm.Endereco.Bairro != null) {
							if (dttm.Endereco.Bairro.Length > 30) dsttm.Endereco.Bairro = dttm.Endereco.Bairro.Substring(0, 30); else dsttm.Endereco.Bairro = dttm.Endereco.Bairro;
						}
						dsttm.Endereco.CodigoMunicipioSpecified = dttm.Endereco.CodigoMunicipioSpecified;
						dsttm.Endereco.CodigoMunicipio = dttm.Endereco.CodigoMunicipio;
						dsttm.Endereco.Uf = dttm.Endereco.Uf;
						if (ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais.Trim() != "1058" && ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Servico.CodigoPais != null) // diferente do brasil
							dsttm.Endereco.CodigoPais = dttm.Endereco.CodigoPais.ToString();
						dsttm.Endereco.Cep = dttm.Endereco.Cep;
					}

					// converte o contato do tomador
					if (dttm.Contato != null) {
						dsttm.Contato = new nfse_prodata.tcContato();
						// telefone nao pode ser maior que 10 caracteres
						if (dttm.Contato.Telefone != null) {
							// Phones of up to ten characters are copied as they are. Longer ones
							// first lose parentheses, hyphens and spaces, e.g. (11) 1234-5678
							// becomes 1112345678, which has ten characters and is sent as is.
							if (dttm.Contato.Telefone.Length > 10) {
								var telefone = dttm.Contato.Telefone.Trim().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "");
								if (telefone.Length > 10) dsttm.Contato.Telefone = telefone.Substring(1, 10); else dsttm.Contato.Telefone = telefone;
							}
							else
								dsttm.Contato.Telefone = dttm.Contato.Telefone;
						}
						if (dttm.Contato != null) {
							dsttm.Contato.Email = dttm.Contato.Email;
						}
					}
				}
				// Intermediario is always cleared, so intermediary data is never sent to this
				// service.
				ermr.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico.Intermediario = null;
			}
			return ermr;
		}

		// converte o layout dessa prefeitura para o layout da abrasf
		private nfsetipos.EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(nfse_prodata.EnviarLoteRpsResposta orig)
		{
			// Walks the choice arrays Items and ItemsElementName in parallel, where the name at
			// index i says what Items[i] holds. NumeroLote, DataRecebimento and Protocolo are
			// copied unchanged and a ListaMensagemRetorno is rebuilt through
			// ConverteListaMensagemRetorno. Any other element name leaves a null entry at that
			// index; the output arrays always have the source length, and both source arrays must
			// be non-null.
			nfsetipos.EnviarLoteRpsResposta ermr = new nfsetipos.EnviarLoteRpsResposta();
			ermr.Items = new object[orig.Items.Length];
			ermr.ItemsElementName = new ItemsChoiceType3[orig.Items.Length];
			for (int i = 0; i < orig.Items.Length; i++) {
				if (orig.ItemsElementName[i] == nfse_prodata.ItemsChoiceType3.NumeroLote) {
					ermr.ItemsElementName[i] = ItemsChoiceType3.NumeroLote;
					ermr.Items[i] = orig.Items[i];
				}
				else if (orig.ItemsElementName[i] == nfse_prodata.ItemsChoiceType3.DataRecebimento) {
					ermr.ItemsElementName[i] = ItemsChoiceType3.DataRecebimento;
					ermr.Items[i] = orig.Items[i];
				}
				else if (orig.ItemsElementName[i] == nfse_prodata.ItemsChoiceType3.Protocolo) {
					ermr.ItemsElementName[i] = ItemsChoiceType3.Protocolo;
					ermr.Items[i] = orig.Items[i];
					this.protocolo = (string)orig.Items[i];
				}
				else if (orig.ItemsElementName[i] == nfse_prodata.ItemsChoiceType3.ListaMensagemRetorno) {
					ermr.ItemsElementName[i] = ItemsChoiceType3.ListaMensagemRetorno;
					ermr.Items[i] = new nfsetipos.ListaMensagemRetorno();
					this.ConverteListaMensagemRetorno((nfse_prodata.ListaMensagemRetorno)orig.Items[i], (nfsetipos.ListaMensagemRetorno)ermr.Items[i]);
				}
			}
			return ermr;
		}

		// converte o layout abrasf para o layout dessa prefeitura
		public nfse_prodata.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(BeltaroConsultarLoteRpsEnvio orig)
		{
			// Copies only the prestador identification and the protocol; BeltaroConsultarLoteRps
			// calls this only for protocols without a dot.
			nfse_prodata.ConsultarLoteRpsEnvio ermr = new nfse_prodata.ConsultarLoteRpsEnvio();
			ermr.Prestador = new nfse_prodata.tcIdentificacaoPrestador();
			ermr.Prestador.CpfCnpj = new nfse_prodata.tcCpfCnpj();
			ermr.Prestador.CpfCnpj.ItemElementName = orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
			ermr.Prestador.CpfCnpj.Item = orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
			ermr.Prestador.InscricaoMunicipal = orig.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
			ermr.Protocolo = orig.ConsultarLoteRpsEnvio.Protocolo;
			return ermr;
		}

		// converte o layout dessa prefeitura para o layout da abrasf
		public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_prodata.ConsultarLoteRpsResposta orig)
		{
			// Selects the branch by the exact runtime type of orig.Item: a null Item makes GetType
			// throw, and a type none of the three branches names leaves ermr.Item null. Situacao
			// is copied unchanged.
			nfsetipos.ConsultarLoteRpsResposta ermr = new nfsetipos.ConsultarLoteRpsResposta();
			ermr.Situacao = orig.Situacao;
			if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetorno)) {
				ermr.Item = new nfsetipos.ListaMensagemRetorno();
				this.ConverteListaMensagemRetorno((nfse_prodata.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetornoLote)) {
				ermr.Item = new nfsetipos.ListaMensagemRetornoLote();
				this.ConverteListaMensagemRetornoLote((nfse_prodata.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetornoLote)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.ConsultarLoteRpsRespostaListaNfse)) {
				// Only the first CompNfse of the municipal list is converted, so the ABRASF list
				// always has exactly one NFS-e, tagged versao 2.00; a reply listing three NFS-e
				// still yields one, and an empty list makes CompNfse[0] throw.
				ermr.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
				nfsetipos.tcCompNfse[] listaNfse = new nfsetipos.tcCompNfse[1];
				listaNfse[0] = new nfsetipos.tcCompNfse();
				nfse_prodata.ConsultarLoteRpsRespostaListaNfse ermrOrig = (nfse_prodata.ConsultarLoteRpsRespostaListaNfse)orig.Item;
				listaNfse[0].Nfse = new nfsetipos.tcNfse();
				listaNfse[0].Nfse.versao = "2.00";
				listaNfse[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
				nfse_prodata.tcInfNfse nfseOrig = ermrOrig.CompNfse[0].Nfse.InfNfse;
				nfsetipos.tcInfNfse nfseDest = listaNfse[0].Nfse.InfNfse;
				this.ConverteNfse(nfseOrig, nfseDest);
				((nfsetipos.ConsultarLoteRpsRespostaListaNfse)ermr.Item).CompNfse = listaNfse;
			}
			return ermr;
		}

		// converte o layout abrasf para o layout dessa prefeitura		
		public nfse_prodata.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(BeltaroConsultarNfseRpsEnvio orig)
		{
			// Builds the query from the prestador and the RPS numero, serie and tipo; nothing else
			// in the ABRASF envelope is sent.
			nfse_prodata.ConsultarNfseRpsEnvio ermr = new nfse_prodata.ConsultarNfseRpsEnvio();
			ermr.Prestador = new nfse_prodata.tcIdentificacaoPrestador();
			ermr.Prestador.CpfCnpj = new nfse_prodata.tcCpfCnpj();
			ermr.Prestador.CpfCnpj.ItemElementName = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
			ermr.Prestador.CpfCnpj.Item = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item;
			ermr.Prestador.InscricaoMunicipal = orig.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal;
			ermr.IdentificacaoRps = new nfse_prodata.tcIdentificacaoRps();
			ermr.IdentificacaoRps.Numero = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero;
			ermr.IdentificacaoRps.Serie = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie;
			ermr.IdentificacaoRps.Tipo = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo;
			return ermr;
		}

		// converte o layout dessa prefeitura para o layout da abrasf
		public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_prodata.ConsultarNfseRpsResposta orig)
		{
			nfsetipos.ConsultarNfseRpsResposta ermr = new nfsetipos.ConsultarNfseRpsResposta();
			// Either a message list or one CompNfse; for the latter the converted NFS-e is placed
			// directly in Item with no versao set, unlike the lot responses, which set 2.00.
			if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetorno)) {
				ermr.Item = new nfsetipos.ListaMensagemRetorno();
				this.ConverteListaMensagemRetorno((nfse_prodata.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.tcCompNfse)) {
				nfsetipos.tcCompNfse listaNfse = new nfsetipos.tcCompNfse();
				listaNfse.Nfse = new nfsetipos.tcNfse();
				listaNfse.Nfse.InfNfse = new nfsetipos.tcInfNfse();
				nfse_prodata.tcInfNfse nfseOrig = ((nfse_prodata.tcCompNfse)orig.Item).Nfse.InfNfse;
				nfsetipos.tcInfNfse nfseDest = listaNfse.Nfse.InfNfse;
				this.ConverteNfse(nfseOrig, nfseDest);
				ermr.Item = listaNfse;
			}
			return ermr;
		}

		// converte o layout abrasf para o layout dessa prefeitura
		public nfse_prodata.ConsultarNfseFaixaEnvio ConverteConsultarNfseEnvio(BeltaroConsultarNfseEnvio orig)
		{
			// Maps a range query: prestador, first and last NFS-e numbers and the page.
			// BeltaroConsultarNfse answers without calling it.
			nfse_prodata.ConsultarNfseFaixaEnvio ermr = new nfse_prodata.ConsultarNfseFaixaEnvio();
			ermr.Prestador = new nfse_prodata.tcIdentificacaoPrestador();
			ermr.Prestador.CpfCnpj = new nfse_prodata.tcCpfCnpj();
			ermr.Prestador.CpfCnpj.ItemElementName = orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
			ermr.Prestador.CpfCnpj.Item = orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item;
			ermr.Prestador.InscricaoMunicipal = orig.ConsultarNfseFaixaEnvio.Prestador.InscricaoMunicipal;
			ermr.Faixa = new nfse_prodata.ConsultarNfseFaixaEnvioFaixa();
			ermr.Faixa.NumeroNfseInicial = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial;
			ermr.Faixa.NumeroNfseFinal = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseFinal;
			ermr.Pagina = orig.ConsultarNfseFaixaEnvio.Pagina;

			return ermr;
		}

		// converte o layout dessa prefeitura para o layout da abrasf
		public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_prodata.ConsultarNfseFaixaResposta orig)
		{
			// Same rule as the lot consultation: only the first CompNfse is converted, into a
			// one-element list tagged 2.00.
			nfsetipos.ConsultarNfseFaixaResposta ermr = new nfsetipos.ConsultarNfseFaixaResposta();
			if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetorno)) {
				ermr.Item = new nfsetipos.ListaMensagemRetorno();
				this.ConverteListaMensagemRetorno((nfse_prodata.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.ConsultarNfseFaixaRespostaListaNfse)) {
				ermr.Item = new nfsetipos.ConsultarNfseFaixaRespostaListaNfse();
				nfsetipos.tcCompNfse[] listaNfse = new nfsetipos.tcCompNfse[1];
				listaNfse[0] = new nfsetipos.tcCompNfse();
				nfse_prodata.ConsultarNfseFaixaRespostaListaNfse ermrOrig = (nfse_prodata.ConsultarNfseFaixaRespostaListaNfse)orig.Item;
				listaNfse[0].Nfse = new nfsetipos.tcNfse();
				listaNfse[0].Nfse.versao = "2.00";
				listaNfse[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
				nfse_prodata.tcInfNfse nfseOrig = ermrOrig.CompNfse[0].Nfse.InfNfse;
				nfsetipos.tcInfNfse nfseDest = listaNfse[0].Nfse.InfNfse;
				this.ConverteNfse(nfseOrig, nfseDest);
				((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)ermr.Item).CompNfse = listaNfse;
			}
			return ermr;
		}

		// converte o layout abrasf para o layout dessa prefeitura
		public nfse_prodata.CancelarNfseEnvio ConverteCancelarNfseEnvio(BeltaroCancelarNfseEnvio orig)
		{
			// Builds the cancellation request. The NFS-e number passes through
			// Funcoes.FunGenericas.retornaNumeroNfse before being sent, and
			// CodigoCancelamentoSpecified is forced to true so the code is always serialized, even
			// when it holds its default value.
			nfse_prodata.CancelarNfseEnvio ermr = new nfse_prodata.CancelarNfseEnvio();
			ermr.Pedido = new nfse_prodata.tcPedidoCancelamento();
			ermr.Pedido.InfPedidoCancelamento = new nfse_prodata.tcInfPedidoCancelamento();
			ermr.Pedido.InfPedidoCancelamento.Id = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.Id;
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_prodata.tcIdentificacaoNfse();
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfse_prodata.tcCpfCnpj();
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName == ItemChoiceType.Cpf ? nfse_prodata.ItemChoiceType.Cpf : nfse_prodata.ItemChoiceType.Cnpj;
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
			string numNFse = Funcoes.FunGenericas.retornaNumeroNfse(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = numNFse;
			ermr.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
			ermr.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.CodigoCancelamento;
			ermr.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
			return ermr;
		}

		// converte o layout dessa prefeitura para o layout da abrasf
		public nfsetipos.CancelarNfseResposta ConverteCancelarNfseResposta(nfse_prodata.CancelarNfseResposta orig)
		{
			// Returns a message list, a single cancellation confirmation, or an empty response.
			// When the cancellation element is missing, the method returns with Item still null,
			// so the caller's serialized answer carries neither messages nor a confirmation.
			nfsetipos.CancelarNfseResposta ermr = new nfsetipos.CancelarNfseResposta();
			if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetorno)) {
				ermr.Item = new nfsetipos.ListaMensagemRetorno();
				this.ConverteListaMensagemRetorno((nfse_prodata.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.tcRetCancelamento)) {
				nfse_prodata.tcRetCancelamento tmp = (nfse_prodata.tcRetCancelamento)orig.Item;

				// acrescentado teste para nota não autorizada
				if (tmp.NfseCancelamento == null || tmp.NfseCancelamento.ToString() == "") return ermr;

				nfsetipos.RetCancelamento rc = new nfsetipos.RetCancelamento();
				rc.NfseCancelamento = new nfsetipos.tcCancelamentoNfse[1];
				rc.NfseCancelamento[0] = new nfsetipos.tcCancelamentoNfse();
				rc.NfseCancelamento[0].versao = "2.00";

				nfsetipos.tcConfirmacaoCancelamento tcc = new nfsetipos.tcConfirmacaoCancelamento();
				nfse_prodata.tcCancelamentoNfse ncnfse = tmp.NfseCancelamento;
				// Confirmacao is read without a null check, so a cancellation element without it
				// throws; the pedido inside it is optional and copied only when both Pedido and
				// InfPedidoCancelamento exist.
				nfse_prodata.tcConfirmacaoCancelamento nccnfse = ncnfse.Confirmacao;
				if (nccnfse.Pedido != null && nccnfse.Pedido.InfPedidoCancelamento != null) {
					tcc.Pedido = new nfsetipos.tcPedidoCancelamento();
					tcc.Pedido.InfPedidoCancelamento = new nfsetipos.tcInfPedidoCancelamento();
					nfsetipos.tcInfPedidoCancelamento tipc = tcc.Pedido.InfPedidoCancelamento;
					nfse_prodata.tcInfPedidoCancelamento nipc = nccnfse.Pedido.InfPedidoCancelamento;
					tipc.Id = nipc.Id;
					tipc.CodigoCancelamento = nipc.CodigoCancelamento;
					tipc.CodigoCancelamentoSpecified = true;
					if (nipc.IdentificacaoNfse != null) {
						tipc.IdentificacaoNfse = new nfsetipos.tcIdentificacaoNfse();
						if (nipc.IdentificacaoNfse.CpfCnpj != null) {
							tipc.IdentificacaoNfse.CpfCnpj = new nfsetipos.tcCpfCnpj();
							// The mapping back is the reverse of the outgoing one: Cnpj stays Cnpj
							// and every other choice becomes Cpf.
							tipc.IdentificacaoNfse.CpfCnpj.ItemElementName = nipc.IdentificacaoNfse.CpfCnpj.ItemElementName == nfse_prodata.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
							tipc.IdentificacaoNfse.CpfCnpj.Item = nipc.IdentificacaoNfse.CpfCnpj.Item;
						}
						tipc.IdentificacaoNfse.InscricaoMunicipal = nipc.IdentificacaoNfse.InscricaoMunicipal;
						tipc.IdentificacaoNfse.CodigoMunicipio = nipc.IdentificacaoNfse.CodigoMunicipio;
						tipc.IdentificacaoNfse.Numero = nipc.IdentificacaoNfse.Numero;
					}
				}
				// DataHora is copied whether or not a pedido was present.
				tcc.DataHora = nccnfse.DataHora;
				rc.NfseCancelamento[0].Confirmacao = tcc;
				ermr.Item = rc;
			}
			return ermr;
		}

		// metodo auxiliar para converter as mensagens de retorno
		private void ConverteListaMensagemRetorno(nfse_prodata.ListaMensagemRetorno orig, nfsetipos.ListaMensagemRetorno dest)
		{
			// A null or empty source list leaves dest.MensagemRetorno unset, so the caller's
			// ListaMensagemRetorno serializes with no messages; otherwise Codigo, Mensagem and
			// Correcao are copied one to one, keeping their order.
			if (orig.MensagemRetorno != null && orig.MensagemRetorno.Length > 0) {
				dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];
				for (int i = 0; i < orig.MensagemRetorno.Length; i++) {
					dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
					dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
					dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
					dest.MensagemRetorno[i].Correcao = orig.MensagemRetorno[i].Correcao;
				}
			}
		}

		// metodo auxiliar para converter as mensagens de retorno
		private void ConverteListaMensagemRetornoLote(nfse_prodata.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetornoLote dest)
		{
			// Same as ConverteListaMensagemRetorno but for lot messages, which carry the RPS
			// identification instead of Correcao; each source message must have IdentificacaoRps
			// or the copy throws.
			if (orig.MensagemRetorno != null && orig.MensagemRetorno.Length > 0) {
				dest.MensagemRetorno = new nfsetipos.tcMensagemRetornoLote[orig.MensagemRetorno.Length];
				for (int i = 0; i < orig.MensagemRetorno.Length; i++) {
					dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetornoLote();
					dest.MensagemRetorno[i].IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
					dest.MensagemRetorno[i].IdentificacaoRps.Numero = orig.MensagemRetorno[i].IdentificacaoRps.Numero;
					dest.MensagemRetorno[i].IdentificacaoRps.Serie = orig.MensagemRetorno[i].IdentificacaoRps.Serie;
					dest.MensagemRetorno[i].IdentificacaoRps.Tipo = orig.MensagemRetorno[i].IdentificacaoRps.Tipo;
					dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
					dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
				}
			}
		}

		// metodo auxiliar para converter as nfses
		private void ConverteNfse(nfse_prodata.tcInfNfse nfseOrig, nfsetipos.tcInfNfse nfseDest)
		{
			// Copies a municipal InfNfse into the ABRASF one supplied by the caller, which must
			// already be allocated. Header fields and optional blocks are copied first; if
			// DeclaracaoPrestacaoServico is null, the method returns there, leaving the
			// declaration, service, prestador and tomador unset.
			nfseDest.Id = nfseOrig.Id;
			nfseDest.Numero = nfseOrig.Numero;
			nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
			nfseDest.DataEmissao = Convert.ToDateTime(nfseOrig.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
			nfseDest.DataEmissao = nfseOrig.DataEmissao;
			// NfseSubstituida and OutrasInformacoes are always cleared.
			nfseDest.NfseSubstituida = null;
			nfseDest.OutrasInformacoes = null;
			if (nfseOrig.ValoresNfse != null) {
				nfseDest.ValoresNfse = new nfsetipos.tcValoresNfse();
				nfseDest.ValoresNfse.BaseCalculo = nfseOrig.ValoresNfse.BaseCalculo;
				nfseDest.ValoresNfse.BaseCalculoSpecified = nfseOrig.ValoresNfse.BaseCalculoSpecified;
				nfseDest.ValoresNfse.Aliquota = nfseOrig.ValoresNfse.Aliquota;
				nfseDest.ValoresNfse.AliquotaSpecified = nfseOrig.ValoresNfse.AliquotaSpecified;
				nfseDest.ValoresNfse.ValorIss = nfseOrig.ValoresNfse.ValorIss;
				nfseDest.ValoresNfse.ValorIssSpecified = nfseOrig.ValoresNfse.ValorIssSpecified;
				nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.ValoresNfse.ValorLiquidoNfse;
			}
			nfseDest.ValorCredito = nfseOrig.ValorCredito;
			nfseDest.ValorCreditoSpecified = nfseOrig.ValorCreditoSpecified;
			// PrestadorServico contributes only its address, and its Endereco must be present
			// whenever PrestadorServico is.
			if (nfseOrig.PrestadorServico != null) {
				nfseDest.EnderecoPrestadorServico = new nfsetipos.tcEndereco();
				nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
				nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
				if (nfseOrig.PrestadorServico.Endereco.Complemento != null && !nfseOrig.PrestadorServico.Endereco.Complemento.Equals("")) {
					nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
				}
				nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
				nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CodigoMunicipioSpecified;
				nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.CodigoMunicipio;
				nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Uf;
				// Country codes are text in the municipal layout and an int in ABRASF: Trim then
				// Int32.Parse turns ' 1058' into 1058, and non-numeric text throws
				// FormatException. CodigoPaisSpecified follows whether the text was present, so an
				// empty code is not serialized.
				if (nfseOrig.PrestadorServico.Endereco.CodigoPais != null && nfseOrig.PrestadorServico.Endereco.CodigoPais != "")
					nfseDest.EnderecoPrestadorServico.CodigoPais = Int32.Parse(nfseOrig.PrestadorServico.Endereco.CodigoPais.Trim());
				nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = nfseOrig.PrestadorServico.Endereco.CodigoPais != null && nfseOrig.PrestadorServico.Endereco.CodigoPais != "";
				nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep;
			}
			if (nfseOrig.OrgaoGerador != null) {
				nfseDest.OrgaoGerador = new nfsetipos.tcIdentificacaoOrgaoGerador();
				nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
				nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
			}
			if (nfseOrig.DeclaracaoPrestacaoServico == null) return;
			nfseDest.DeclaracaoPrestacaoServico = new nfsetipos.tcDeclaracaoPrestacaoServico();
			nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new nfsetipos.tcInfDeclaracaoPrestacaoServico();
			nfsetipos.tcInfDeclaracaoPrestacaoServico inf = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
			nfse_prodata.tcInfDeclaracaoPrestacaoServico infOrig = nfseOrig.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
			inf.Rps = new nfsetipos.tcInfRps();
			inf.Rps.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
			inf.Rps.IdentificacaoRps.Numero = infOrig.Rps.IdentificacaoRps.Numero;
			inf.Rps.IdentificacaoRps.Serie = infOrig.Rps.IdentificacaoRps.Serie;
			inf.Rps.IdentificacaoRps.Tipo = infOrig.Rps.IdentificacaoRps.Tipo;
			// Rebuilding the date from its text form drops fractions of a second, e.g.
			// 10:15:30.500 becomes 10:15:30, and the result carries no time zone kind.
			inf.Rps.DataEmissao = Convert.ToDateTime(infOrig.Rps.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
			// The RPS status is always set to 1, whatever the municipal value was.
			inf.Rps.Status = 1;
			inf.Rps.RpsSubstituido = null;
			inf.Competencia = infOrig.Competencia;
			inf.Competencia = Convert.ToDateTime(infOrig.Competencia.ToString("yyyy-MM-ddTHH:mm:ss"));
			if (infOrig.Servico != null) {
				inf.Servico = new nfsetipos.tcDadosServico();
				nfse_prodata.tcDadosServico servOrig = infOrig.Servico;
				nfsetipos.tcDadosServico servDest = inf.Servico;
				if (servOrig.Valores != null) {
					inf.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico();
					nfse_prodata.tcValoresDeclaracaoServico valOrig = servOrig.Valores;
					nfsetipos.tcValoresDeclaracaoServico valDest = servDest.Valores;
					valDest.ValorServicos = valOrig.ValorServicos;
					valDest.ValorDeducoesSpecified = valOrig.ValorDeducoesSpecified;
					valDest.ValorDeducoes = valOrig.ValorDeducoes;
					valDest.ValorPisSpecified = valOrig.ValorPisSpecified;
					valDest.ValorPis = valOrig.ValorPis;
					valDest.ValorCofinsSpecified = valOrig.ValorCofinsSpecified;
					valDest.ValorCofins = valOrig.ValorCofins;
					valDest.ValorInssSpecified = valOrig.ValorInssSpecified;
					valDest.ValorInss = valOrig.ValorInss;
					valDest.ValorIrSpecified = valOrig.ValorIrSpecified;
					valDest.ValorIr = valOrig.ValorIr;
					valDest.ValorCsllSpecified = valOrig.ValorCsllSpecified;
					valDest.ValorCsll = valOrig.ValorCsll;
					valDest.OutrasRetencoesSpecified = valOrig.OutrasRetencoesSpecified;
					valDest.OutrasRetencoes = valOrig.OutrasRetencoes;
					valDest.ValorIssSpecified = valOrig.ValorIssSpecified;
					valDest.ValorIss = valOrig.ValorIss;
					valDest.AliquotaSpecified = valOrig.AliquotaSpecified;
					valDest.Aliquota = valOrig.Aliquota;
					valDest.DescontoIncondicionadoSpecified = valOrig.DescontoIncondicionadoSpecified;
					valDest.DescontoIncondicionado = valOrig.DescontoIncondicionado;
					valDest.DescontoCondicionadoSpecified = valOrig.DescontoCondicionadoSpecified;
					valDest.DescontoCondicionado = valOrig.DescontoCondicionado;
				}
				servDest.IssRetido = servOrig.IssRetido;
				servDest.ResponsavelRetencaoSpecified = servOrig.ResponsavelRetencaoSpecified;
				servDest.ResponsavelRetencao = servOrig.ResponsavelRetencao;
				servDest.ItemListaServico = servOrig.ItemListaServico;
				servDest.CodigoCnaeSpecified = servOrig.CodigoCnaeSpecified;
				servDest.CodigoCnae = servOrig.CodigoCnae;
				servDest.CodigoTributacaoMunicipio = servOrig.CodigoTributacaoMunicipio;
				servDest.Discriminacao = servOrig.Discriminacao;
				servDest.CodigoMunicipio = servOrig.CodigoMunicipio;
				servDest.CodigoPais = servOrig.CodigoPais;
				// An exigibilidade of 0 becomes 1; any other value passes through.
				if (servOrig.ExigibilidadeISS == 0 || servOrig.ExigibilidadeISS.Equals("0")) {
					servDest.ExigibilidadeISS = 1;
				}
				else {
					servDest.ExigibilidadeISS = servOrig.ExigibilidadeISS;
				}
				servDest.MunicipioIncidenciaSpecified = servOrig.MunicipioIncidenciaSpecified;
				servDest.MunicipioIncidencia = servOrig.MunicipioIncidencia;
				servDest.NumeroProcesso = servOrig.NumeroProcesso;
			}
			if (infOrig.Prestador != null) {
				inf.Prestador = new nfsetipos.tcIdentificacaoPrestador();
				inf.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
				inf.Prestador.CpfCnpj.ItemElementName = infOrig.Prestador.CpfCnpj.ItemElementName == nfse_prodata.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
				inf.Prestador.CpfCnpj.Item = infOrig.Prestador.CpfCnpj.Item;
				inf.Prestador.InscricaoMunicipal = infOrig.Prestador.InscricaoMunicipal;
			}
			// The tomador block assumes IdentificacaoTomador and its CpfCnpj are present whenever
			// Tomador is; either being null throws. Unlike the outgoing conversion, no text is
			// truncated on the way back.
			if (infOrig.Tomador != null) {
				inf.Tomador = new nfsetipos.tcDadosTomador();
				inf.Tomador.IdentificacaoTomador = new nfsetipos.tcIdentificacaoTomador();
				inf.Tomador.IdentificacaoTomador.CpfCnpj = new nfsetipos.tcCpfCnpj();
				inf.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = infOrig.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_prodata.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
				inf.Tomador.IdentificacaoTomador.CpfCnpj.Item = infOrig.Tomador.IdentificacaoTomador.CpfCnpj.Item;
				inf.Tomador.IdentificacaoTomador.InscricaoMunicipal = infOrig.Tomador.IdentificacaoTomador.InscricaoMunicipal;
				inf.Tomador.RazaoSocial = infOrig.Tomador.RazaoSocial;
				if (infOrig.Tomador.Endereco != null) {
					inf.Tomador.Endereco = new nfsetipos.tcEndereco();
					inf.Tomador.Endereco.Endereco = infOrig.Tomador.Endereco.Endereco;
					inf.Tomador.Endereco.Numero = infOrig.Tomador.Endereco.Numero;
					inf.Tomador.Endereco.Complemento = infOrig.Tomador.Endereco.Complemento;
					inf.Tomador.Endereco.Bairro = infOrig.Tomador.Endereco.Bairro;
					inf.Tomador.Endereco.CodigoMunicipioSpecified = infOrig.Tomador.Endereco.CodigoMunicipioSpecified;
					inf.Tomador.Endereco.CodigoMunicipio = infOrig.Tomador.Endereco.CodigoMunicipio;
					inf.Tomador.Endereco.Uf = infOrig.Tomador.Endereco.Uf;
					inf.Tomador.Endereco.CodigoPaisSpecified = true;
					if (infOrig.Tomador.Endereco.CodigoPais != null && infOrig.Tomador.Endereco.CodigoPais != "")
						inf.Tomador.Endereco.CodigoPais = Int32.Parse(infOrig.Tomador.Endereco.CodigoPais.Trim());
					if (infOrig.Tomador.Endereco.Cep != null)
						inf.Tomador.Endereco.Cep = infOrig.Tomador.Endereco.Cep;
				}
				if (infOrig.Tomador.Contato != null) {
					inf.Tomador.Contato = new nfsetipos.tcContato();
					inf.Tomador.Contato.Email = infOrig.Tomador.Contato.Email;
					inf.Tomador.Contato.Telefone = infOrig.Tomador.Contato.Telefone;
				}
			}
			// Intermediario and ConstrucaoCivil are always left empty in the ABRASF result.
			inf.Intermediario = null;
			inf.ConstrucaoCivil = null;
			inf.RegimeEspecialTributacaoSpecified = infOrig.RegimeEspecialTributacaoSpecified;
			inf.RegimeEspecialTributacao = infOrig.RegimeEspecialTributacao;
			inf.OptanteSimplesNacional = infOrig.OptanteSimplesNacional;
			// An IncentivoFiscal of 0 becomes 1; other values pass through.
			if (infOrig.IncentivoFiscal == 0 || infOrig.IncentivoFiscal.Equals("0")) {
				inf.IncentivoFiscal = 1;
			}
			else {
				inf.IncentivoFiscal = infOrig.IncentivoFiscal;
			}
		}

		// converte o layout dessa prefeitura para o layout da abrasf
		private nfsetipos.ConsultarLoteRpsResposta ConverteEnviarLoteRpsSincronoResposta(nfse_prodata.EnviarLoteRpsSincronoResposta orig, string resp)
		{
			// Turns the synchronous reply into a lot consultation so callers can handle both kinds
			// of reply the same way. Message lists of either kind get Situacao 3 and an NFS-e list
			// gets Situacao 4; any other Item type leaves Situacao at its default and Item null.
			nfsetipos.ConsultarLoteRpsResposta ermr = new nfsetipos.ConsultarLoteRpsResposta();
			if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetorno)) {
				ermr.Situacao = 3;
				ermr.Item = new nfsetipos.ListaMensagemRetorno();
				this.ConverteListaMensagemRetorno((nfse_prodata.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.ListaMensagemRetornoLote)) {
				ermr.Situacao = 3;
				ermr.Item = new nfsetipos.ListaMensagemRetornoLote();
				this.ConverteListaMensagemRetornoLote((nfse_prodata.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetornoLote)ermr.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_prodata.EnviarLoteRpsSincronoRespostaListaNfse)) {
				ermr.Situacao = 4;
				ermr.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
				nfsetipos.tcCompNfse[] listaNfse = new nfsetipos.tcCompNfse[1];
				listaNfse[0] = new nfsetipos.tcCompNfse();
				nfse_prodata.EnviarLoteRpsSincronoRespostaListaNfse ermrOrig = (nfse_prodata.EnviarLoteRpsSincronoRespostaListaNfse)orig.Item;
				listaNfse[0].Nfse = new nfsetipos.tcNfse();
				listaNfse[0].Nfse.versao = "2.00";
				listaNfse[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
				nfsetipos.tcInfNfse nfseDest = listaNfse[0].Nfse.InfNfse;
				// An empty or missing CompNfse still produces a one-element list whose InfNfse
				// holds only defaults; when present, only the first NFS-e is converted.
				if (ermrOrig.CompNfse != null && ermrOrig.CompNfse.Length > 0) {
					nfse_prodata.tcInfNfse nfseOrig = ermrOrig.CompNfse[0].Nfse.InfNfse;
					this.ConverteNfse(nfseOrig, nfseDest);
				}
				((nfsetipos.ConsultarLoteRpsRespostaListaNfse)ermr.Item).CompNfse = listaNfse;
			}
			return ermr;
		}

		// metodo auxiliar para gravar a consulta do lote
		private void GravaRetornoConsultarLote(string resposta, string chave)
		{
			// The path is relative to the process's current directory, and the lotes folder must
			// already exist there, or the constructor throws and BeltaroEnviarLoteRps fails after
			// the service has already answered. StreamWriter creates the file or overwrites an
			// existing one.
			var tw = new System.IO.StreamWriter(@"lotes\" + chave);
			tw.WriteLine(resposta);
			tw.Close();
		}

		// metodo auxiliar para ler a consulta do lote
		private string LeArquivoConsultarloteRpsResposta(string cnpj, string protocolo)
		{
			string chave = cnpj + "." + protocolo;
			string retorno = "";
			try {
				// Reads the file saved by GravaRetornoConsultarLote and joins its lines without
				// separators, which also drops the newline WriteLine added at the end.
				System.IO.StreamReader sr = new System.IO.StreamReader(@"lotes\" + chave);
				//Read the first line of text
				string line = "";
				//Continue to read until you reach end of file
				while ((line = sr.ReadLine()) != null) {
					retorno += line;
				}
				sr.Close();
				return retorno;
			}
			catch {
				// Any failure, not only a missing file, lands here and returns a
				// ConsultarLoteRpsResposta with Situacao 3 and code 99 that names the escaped key.
				retorno = "<ConsultarLoteRpsResposta><Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>99</Codigo><Mensagem>Arquivo " + System.Security.SecurityElement.Escape(chave) + " não encontrado na pasta lotes!</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
				return retorno;
			}
		}
	}
}
