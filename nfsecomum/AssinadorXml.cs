/*
 * Signs each matching element separately. It picks elements by local name in any namespace that
 * carry the given Id attribute and, when tagPai is given, sit under a parent with that local name.
 * One enveloped Signature per element is then appended to that element's parent.
 */
namespace nfsecomum {
	using System.Collections.Generic;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography.Xml;
	using System.Xml;

	// assinatura XML-DSig (envelopada, RSA-SHA1, C14N) dos elementos que tem o atributo de Id
	public static class AssinadorXml {
		public static void AssinaXML(X509Certificate2 certificado, string tag, string atributoId, string tagPai, ref XmlDocument xml)
		{
			// Matches are copied to a list first because appending Signature nodes while walking
			// the live node list would change it mid-loop.
			var elementos = new List<XmlElement>();
			foreach (XmlElement elemento in xml.GetElementsByTagName(tag, "*")) {
				if (elemento.HasAttribute(atributoId) && (tagPai == null || elemento.ParentNode.LocalName == tagPai)) elementos.Add(elemento);
			}
			foreach (var elemento in elementos) {
				var assinador = new SignedXml(xml);
				assinador.SigningKey = certificado.PrivateKey;
				assinador.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
				var referencia = new Reference("#" + elemento.GetAttribute(atributoId));
				referencia.DigestMethod = SignedXml.XmlDsigSHA1Url;
				referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
				referencia.AddTransform(new XmlDsigC14NTransform());
				assinador.AddReference(referencia);
				assinador.KeyInfo = new KeyInfo();
				assinador.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
				assinador.ComputeSignature();
				elemento.ParentNode.AppendChild(xml.ImportNode(assinador.GetXml(), true));
			}
		}
	}
}
