/*
 * Runs the plug-in's web-service jobs through IPluginSolucao, as the gateway would, against a
 * ServidorProdata started by Apoio.Servidor. xUnit builds a new ServicoTeste for each test, so
 * each test gets its own server on a new port, holding no notes and no lots. That is why a test's
 * first NFS-e is number 1 and its first accepted lot gets protocol 1. Replies come back as strings
 * and are parsed with Apoio.Resposta.
 */
namespace tests {
	using System.Linq;
	using nfsecomum;
	using Xunit;

	// os trabalhos do plug-in que chamam o web service, pelo IPluginSolucao como o gateway chama, contra o stand-in
	public class ServicoTeste {
		private readonly IPluginSolucao plugin = new plugins.plugin_prodata();
		private readonly string url = Apoio.Servidor();

		/// <summary>
		/// The request defaults to the sample lot, and the certificate stays null unless the caller
		/// passes one.
		/// </summary>
		private string EnviaLote(System.Security.Cryptography.X509Certificates.X509Certificate2 certificado = null, BeltaroEnviarLoteRpsEnvio envio = null)
		{
			var resposta = "";
			plugin.BeltaroEnviarLoteRps(envio ?? Apoio.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml"), url, certificado, ref resposta);
			return resposta;
		}

		private System.Xml.Linq.XElement ConsultaLote(string protocolo)
		{
			var envio = Apoio.Le<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps.xml");
			envio.ConsultarLoteRpsEnvio.Protocolo = protocolo;
			var resposta = "";
			plugin.BeltaroConsultarLoteRps(envio, url, null, ref resposta);
			return Apoio.Resposta(resposta);
		}

		[Fact]
		public void EnviaLoteEConsultaPeloProtocolo()
		{
			var envio = Apoio.Resposta(EnviaLote());
			Assert.Equal("1", (string)envio.Element(Apoio.NS + "NumeroLote"));
			Assert.NotNull(envio.Element(Apoio.NS + "DataRecebimento"));
			var consulta = ConsultaLote((string)envio.Element(Apoio.NS + "Protocolo"));
			Assert.Equal("4", (string)consulta.Element(Apoio.NS + "Situacao"));
			var valores = consulta.Descendants(Apoio.NS + "ValoresNfse").First();
			// 1000 - 100 de deducoes - 50 de desconto; ISS de 5%, retido; PIS 6,50 e COFINS 30
			Assert.Equal("850.00", (string)valores.Element(Apoio.NS + "BaseCalculo"));
			Assert.Equal("42.50", (string)valores.Element(Apoio.NS + "ValorIss"));
			Assert.Equal("871.00", (string)valores.Element(Apoio.NS + "ValorLiquidoNfse"));
			// o responsavel pela retencao do RPS volta na NFS-e
			Assert.Equal("1", (string)consulta.Descendants(Apoio.NS + "ResponsavelRetencao").Single());
		}

		[Fact]
		public void LoteRepetidoGuardaOErroParaAConsulta()
		{
			// The same lot is sent twice. The second send is expected to give protocol A.1 rather
			// than a number, and querying A.1 should give Situacao 3 with the duplicate-RPS
			// message. An unknown protocol such as Z.99 is expected to say it is not found in the
			// lotes folder.
			EnviaLote();
			var envio = Apoio.Resposta(EnviaLote());
			Assert.Equal("A.1", (string)envio.Element(Apoio.NS + "Protocolo"));
			var consulta = ConsultaLote("A.1");
			Assert.Equal("3", (string)consulta.Element(Apoio.NS + "Situacao"));
			Assert.Contains("RPS A.1.1 já informado", consulta.Value);
			Assert.Contains("não encontrado na pasta lotes", ConsultaLote("Z.99").Value);
			// a serie com & volta escapada no protocolo, na mensagem guardada e na de arquivo nao encontrado
			var serie = Apoio.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
			// Every RPS and the first complement get the series A&B. The asserts compare parsed
			// values, where XML escaping of the & has already been undone.
			foreach (var rps in serie.EnviarLoteRpsEnvio.LoteRps.ListaRps) rps.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie = "A&B";
			serie.ComplementoRps[0].IdentificacaoRps.Serie = "A&B";
			EnviaLote(null, serie);
			Assert.Equal("A&B.1", (string)Apoio.Resposta(EnviaLote(null, serie)).Element(Apoio.NS + "Protocolo"));
			Assert.Contains("RPS A&B.1.1 já informado", ConsultaLote("A&B.1").Value);
			Assert.Contains("A&B.2 não encontrado", ConsultaLote("A&B.2").Value);
		}

		[Fact]
		public void EnviaLoteSincrono()
		{
			var resposta = "";
			// This is one attempt with an interval of 0. The reply is expected to carry Situacao 4
			// and NFS-e number 1, since this test's server starts empty.
			plugin.BeltaroEnviarLoteRpsSincrono(Apoio.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml"), url, null, 1, 0, ref resposta);
			var consulta = Apoio.Resposta(resposta);
			Assert.Equal("4", (string)consulta.Element(Apoio.NS + "Situacao"));
			Assert.Equal("1", (string)consulta.Descendants(Apoio.NS + "InfNfse").First().Element(Apoio.NS + "Numero"));
		}

		[Fact]
		public void ConsultaNfsePeloRps()
		{
			var envio = Apoio.Le<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps.xml");
			var resposta = "";
			plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
			// No lot has been sent yet, so the server holds no notes and the query must report not
			// found.
			Assert.Contains("não encontrado", Apoio.Resposta(resposta).Value);
			EnviaLote();
			// The sample lot's second RPS has number 2. It is expected back with a net of 200.00
			// and without ResponsavelRetencao.
			envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = "2";
			plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
			var nfse = Apoio.Resposta(resposta).Descendants(Apoio.NS + "InfNfse").Single();
			Assert.Equal("2", (string)nfse.Element(Apoio.NS + "Numero"));
			Assert.Equal("200.00", (string)nfse.Descendants(Apoio.NS + "ValorLiquidoNfse").Single());
			Assert.Empty(nfse.Descendants(Apoio.NS + "ResponsavelRetencao"));
		}

		[Fact]
		public void CancelaNfseUmaVez()
		{
			EnviaLote();
			var envio = Apoio.Le<BeltaroCancelarNfseEnvio>("CancelarNfse.xml");
			var resposta = "";
			// The first cancel is signed with the test certificate. The second, sent unsigned, is
			// expected to be refused because the note is already cancelled.
			plugin.BeltaroCancelarNfse(envio, url, Apoio.Certificado(), ref resposta);
			var confirmacao = Apoio.Resposta(resposta).Descendants(Apoio.NS + "Confirmacao").Single();
			Assert.Equal("1", (string)confirmacao.Descendants(Apoio.NS + "Numero").Single());
			Assert.NotNull(confirmacao.Element(Apoio.NS + "DataHora"));
			plugin.BeltaroCancelarNfse(envio, url, null, ref resposta);
			Assert.Contains("já está cancelada", Apoio.Resposta(resposta).Value);
		}

		[Fact]
		public void PrestadorPorCpfVoltaComCpf()
		{
			// One CPF object is shared by every RPS and by the cancel request. Cpf, not Cnpj, is
			// expected both in the stored declaration and in the cancel reply, so the choice name
			// must survive both conversions.
			var cpf = new nfsetipos.tcCpfCnpj { ItemElementName = nfsetipos.ItemChoiceType.Cpf, Item = "98765432100" };
			var lote = Apoio.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
			foreach (var rps in lote.EnviarLoteRpsEnvio.LoteRps.ListaRps) rps.InfDeclaracaoPrestacaoServico.Prestador.CpfCnpj = cpf;
			var prestador = ConsultaLote((string)Apoio.Resposta(EnviaLote(null, lote)).Element(Apoio.NS + "Protocolo")).Descendants(Apoio.NS + "Prestador").First();
			Assert.Equal("98765432100", (string)prestador.Descendants(Apoio.NS + "Cpf").Single());
			var cancelamento = Apoio.Le<BeltaroCancelarNfseEnvio>("CancelarNfse.xml");
			cancelamento.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = cpf;
			var resposta = "";
			plugin.BeltaroCancelarNfse(cancelamento, url, null, ref resposta);
			Assert.Equal("98765432100", (string)Apoio.Resposta(resposta).Descendants(Apoio.NS + "Cpf").Single());
		}

		[Fact]
		public void LoteAssinadoEAceito()
		{
			var envio = Apoio.Resposta(EnviaLote(Apoio.Certificado()));
			// A purely numeric protocol, unlike the series.number form the duplicate test gets, is
			// what marks the signed lot as accepted.
			Assert.Matches("^[0-9]+$", (string)envio.Element(Apoio.NS + "Protocolo"));
		}
	}
}
