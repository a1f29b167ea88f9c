/*
 * Command-line driver that builds one plug-in and either prints its version or URLs, or reads a
 * request envelope from an XML file and passes it to the matching plug-in call with the URL and an
 * optional certificate. It then prints the text handed back through the ref argument. The exit
 * code is 0 on success and 1 on bad usage or on any exception caught below.
 */
namespace exemplo {
	using System;
	using System.IO;
	using System.Security.Cryptography.X509Certificates;
	using System.Xml.Serialization;
	using nfsecomum;

	// faz a parte do gateway: cria o plug-in, le o envelope, chama a operacao e mostra a resposta
	public static class Programa {
		private const string USO = "uso: exemplo.exe Versao | RetornaURLs | OPERACAO arquivo.xml URL [arquivo.pfx senha]";

		public static int Main(string[] args)
		{
			IPluginSolucao plugin = new plugins.plugin_prodata();
			try {
				if (args.Length == 1 && args[0] == "Versao") {
					string versao = "";
					plugin.Versao(ref versao);
					Console.WriteLine(versao);
					return 0;
				}
				if (args.Length == 1 && args[0] == "RetornaURLs") {
					string producao = "", homologacao = "";
					plugin.RetornaURLs(ref producao, ref homologacao);
					Console.WriteLine("producao: " + producao);
					Console.WriteLine("homologacao: " + homologacao);
					return 0;
				}
				// Operations take a file and a URL (3 arguments), or those plus a .pfx path and
				// its password (5 arguments). A lone unknown word such as "Ajuda" also ends here
				// with the usage text.
				if (args.Length != 3 && args.Length != 5) {
					Console.Error.WriteLine(USO);
					return 1;
				}
				string arquivo = args[1], url = args[2], resposta = "";
				// Without the two extra arguments the certificate is null and the plug-in receives
				// null. A wrong password throws here and exits with 1 through the catch.
				X509Certificate2 certificado = args.Length == 5 ? new X509Certificate2(args[3], args[4]) : null;
				// Each case deserializes the file into its own envelope type, so a file whose root
				// does not match the operation fails in Le before any plug-in call.
				switch (args[0]) {
					case "EnviarLoteRps":
						plugin.BeltaroEnviarLoteRps(Le<BeltaroEnviarLoteRpsEnvio>(arquivo), url, certificado, ref resposta);
						break;
					case "EnviarLoteRpsSincrono":
						plugin.BeltaroEnviarLoteRpsSincrono(Le<BeltaroEnviarLoteRpsEnvio>(arquivo), url, certificado, 1, 0, ref resposta);
						break;
					case "ConsultarLoteRps":
						plugin.BeltaroConsultarLoteRps(Le<BeltaroConsultarLoteRpsEnvio>(arquivo), url, certificado, ref resposta);
						break;
					case "ConsultarNfseRps":
						plugin.BeltaroConsultarNfseRps(Le<BeltaroConsultarNfseRpsEnvio>(arquivo), url, certificado, ref resposta);
						break;
					case "ConsultarNfse":
						plugin.BeltaroConsultarNfse(Le<BeltaroConsultarNfseEnvio>(arquivo), url, certificado, ref resposta);
						break;
					case "CancelarNfse":
						plugin.BeltaroCancelarNfse(Le<BeltaroCancelarNfseEnvio>(arquivo), url, certificado, ref resposta);
						break;
					default:
						Console.Error.WriteLine(USO);
						return 1;
				}
				Console.WriteLine(resposta);
				return 0;
			}
			catch (Exception ex) {
				Console.Error.WriteLine(ex.Message);
				return 1;
			}
		}

		// le o envelope do gateway do arquivo XML
		private static T Le<T>(string arquivo)
		{
			using (var leitor = new StreamReader(arquivo)) {
				return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
			}
		}
	}
}
