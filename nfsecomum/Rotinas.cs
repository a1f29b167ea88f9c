/*
 * Builds a fixed error reply for operations a plug-in does not support.
 */
namespace nfsecomum {
	// rotinas comuns aos plug-ins
	public static class Rotinas {
		public static string OperacaoNaoImplementada(string operacao)
		{
			// The operation name becomes the root element name, e.g. CancelarNfse gives
			// CancelarNfseResposta, with code 99.
			return "<" + operacao + "Resposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>99</Codigo><Mensagem>Operação " + operacao + " não implementada para este município!</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></" + operacao + "Resposta>";
		}
	}
}
