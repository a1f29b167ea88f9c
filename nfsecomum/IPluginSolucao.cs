/*
 * Declares what the gateway calls on each NFS-e solution plug-in: its version and its production
 * and test URLs, then one call per web-service job. Each job takes a Beltaro* request, the
 * endpoint URL and a certificate (the tests often pass null) and hands the reply XML back through
 * ref resposta. The synchronous send also takes two extra ints, tentativas and intervalo.
 */
namespace nfsecomum {
	using System.Security.Cryptography.X509Certificates;

	// operacoes que o gateway chama no plug-in de cada solucao de NFS-e
	public interface IPluginSolucao {
		void Versao(ref string versao);
		void RetornaURLs(ref string producao, ref string homologacao);
		void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
		void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
	}
}
