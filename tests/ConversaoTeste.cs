namespace tests {
	using System;
	using System.IO;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography.Xml;
	using System.Xml;
	using System.Xml.Serialization;
	using nfsecomum;
	using plugins;
	using Xunit;

	public class ConversaoTeste {
		internal static T Le<T>(string arquivo)
		{
			using (var leitor = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, arquivo))) return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
		}

		internal static XmlDocument Xml<T>(T objeto)
		{
			var escritor = new StringWriter();
			new XmlSerializer(typeof(T)).Serialize(escritor, objeto);
			var xml = new XmlDocument();
			xml.LoadXml(escritor.ToString());
			return xml;
		}

		[Fact]
		public void LoteConvertidoPassaNoXsd()
		{
			var envio = Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
			var xml = Xml(new plugin_prodata().ConverteEnviarLoteRpsEnvio(envio));
			var certificado = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "teste.pfx"), "teste");
			AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref xml);
			AssinadorXml.AssinaXML(certificado, "LoteRps", "Id", null, ref xml);
			ValidadorXml.ValidaXML("http://www.abrasf.org.br/nfse.xsd", "nfse_prodata.xsd", xml);
			var assinaturas = xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
			Assert.Equal(3, assinaturas.Count);
			foreach (XmlElement assinatura in assinaturas) {
				var verificador = new SignedXml(xml);
				verificador.LoadXml(assinatura);
				Assert.True(verificador.CheckSignature());
			}
		}
	}
}
