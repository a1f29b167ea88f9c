/*
 * Shared helpers for the tests. They read the sample envelopes beside the test assembly with
 * XmlSerializer, turn an object back into an XmlDocument for signing and xsd checks, parse reply
 * strings and load the test certificate. Servidor binds port 0 so that the OS picks a free
 * loopback port, releases the port, starts a ServidorProdata on it and returns the URL the plug-in
 * should call. Resposta trims a byte-order-mark character from either end of the reply before
 * parsing it.
 */
namespace tests {
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Security.Cryptography.X509Certificates;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Serialization;

	// leitura dos envelopes de exemplo, certificado de teste e stand-in da Prodata numa porta livre
	internal static class Apoio {
		public static readonly XNamespace NS = "http://www.abrasf.org.br/nfse.xsd";

		public static string Arquivo(string nome)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nome);
		}

		public static T Le<T>(string arquivo)
		{
			using (var leitor = File.OpenRead(Arquivo(arquivo))) return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
		}

		public static XmlDocument Xml<T>(T objeto)
		{
			var escritor = new StringWriter();
			new XmlSerializer(typeof(T)).Serialize(escritor, objeto);
			var xml = new XmlDocument();
			xml.LoadXml(escritor.ToString());
			return xml;
		}

		public static XElement Resposta(string resposta)
		{
			return XElement.Parse(resposta.Trim('\uFEFF'));
		}

		public static X509Certificate2 Certificado()
		{
			return new X509Certificate2(Arquivo("teste.pfx"), "teste");
		}

		public static string Servidor()
		{
			var livre = new TcpListener(IPAddress.Loopback, 0);
			livre.Start();
			var porta = ((IPEndPoint)livre.LocalEndpoint).Port;
			livre.Stop();
			new prodataws.ServidorProdata(porta).Inicia();
			return "http://127.0.0.1:" + porta + "/";
		}
	}
}
