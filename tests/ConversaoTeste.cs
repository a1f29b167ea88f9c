/*
 * Checks the Prodata plug-in's conversions and signing without calling a web service. Sample
 * requests are read with Apoio.Le, converted by plugin_prodata, turned into XmlDocuments with
 * Apoio.Xml, signed with AssinadorXml and checked with ValidadorXml against nfse_prodata.xsd. The
 * asserts then pin the converted values. Only ConsultaPorFaixaNaoImplementada goes through
 * IPluginSolucao, and there the job is expected to answer by itself with message code 99.
 */
namespace tests {
	using System;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography.Xml;
	using System.Xml;
	using System.Xml.Serialization;
	using nfsecomum;
	using plugins;
	using Xunit;

	// conversoes, assinatura e validacao do plug-in, sem servidor
	public class ConversaoTeste {
		private static readonly string NS = Apoio.NS.NamespaceName;
		private readonly plugin_prodata plugin = new plugin_prodata();

		[Fact]
		public void LoteConvertidoPassaNoXsd()
		{
			var envio = Apoio.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
			var tomador = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador;
			// Each field is set longer than its Prodata limit, and the asserts below expect
			// lengths of 75, 80, 60 and 30. The phone's digits are 011333344445; dropping the
			// leading zero gives 11333344445, and keeping the first ten gives the expected
			// 1133334444.
			tomador.RazaoSocial = new string('R', 80);
			tomador.Endereco.Endereco = new string('E', 90);
			tomador.Endereco.Complemento = new string('C', 70);
			tomador.Endereco.Bairro = new string('B', 40);
			tomador.Contato.Telefone = "(011) 3333-44445";
			var lote = plugin.ConverteEnviarLoteRpsEnvio(envio);
			// Validation runs before the asserts, and ValidaXML reports a failure by throwing, as
			// XsdRecusaMensagemSemElementoObrigatorio shows.
			ValidadorXml.ValidaXML(NS, "nfse_prodata.xsd", Apoio.Xml(lote));

			var servico = lote.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico;
			Assert.Equal("01.01", servico.ItemListaServico);
			Assert.True(servico.MunicipioIncidenciaSpecified);
			Assert.Equal(3550308, servico.MunicipioIncidencia);
			Assert.Equal("1058", servico.CodigoPais);
			// a exportacao (ExigibilidadeISS 4) leva o pais do complemento do seu proprio RPS
			var exportacao = lote.LoteRps.ListaRps[1].InfDeclaracaoPrestacaoServico.Servico;
			Assert.False(exportacao.MunicipioIncidenciaSpecified);
			Assert.Equal("0132", exportacao.CodigoPais);

			var cortado = lote.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador;
			Assert.Equal(new[] { 75, 80, 60, 30 }, new[] { cortado.RazaoSocial, cortado.Endereco.Endereco, cortado.Endereco.Complemento, cortado.Endereco.Bairro }.Select(s => s.Length));
			Assert.Equal("1133334444", cortado.Contato.Telefone);
		}

		/// <summary>
		/// Checks the i-th ds:Signature in document order. CheckSignature with no argument takes
		/// the key from the signature's own KeyInfo.
		/// </summary>
		private static bool Confere(XmlDocument xml, int i)
		{
			var verificador = new SignedXml(xml);
			verificador.LoadXml((XmlElement)xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[i]);
			return verificador.CheckSignature();
		}

		[Fact]
		public void AssinaturasConferemEFalhamComValorAlterado()
		{
			var certificado = Apoio.Certificado();
			var lote = Apoio.Xml(plugin.ConverteEnviarLoteRpsEnvio(Apoio.Le<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml")));
			// The RPS signatures are made first. The assert at the end expects them inside each
			// InfDeclaracaoPrestacaoServico, which lies within LoteRps, so the lot signature made
			// next takes them into its digest. The lot signature itself is expected as the last
			// Signature, under EnviarLoteRpsEnvio.
			AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref lote);
			AssinadorXml.AssinaXML(certificado, "LoteRps", "Id", null, ref lote);
			var cancelamento = Apoio.Xml(plugin.ConverteCancelarNfseEnvio(Apoio.Le<BeltaroCancelarNfseEnvio>("CancelarNfse.xml")));
			AssinadorXml.AssinaXML(certificado, "InfPedidoCancelamento", "Id", null, ref cancelamento);

			foreach (var xml in new[] { lote, cancelamento }) {
				ValidadorXml.ValidaXML(NS, "nfse_prodata.xsd", xml);
				var assinaturas = xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
				for (int i = 0; i < assinaturas.Count; i++) {
					Assert.True(Confere(xml, i));
					var alterado = (XmlDocument)xml.Clone();
					// A Reference URI has the form #id, and Substring(1) drops the # so the XPath
					// finds the element that signature covers. Appending 0 to that element's first
					// Numero must make the same signature fail.
					var id = ((XmlElement)assinaturas[i]).GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl)[0].Attributes["URI"].Value.Substring(1);
					((XmlElement)alterado.SelectSingleNode("//*[@Id='" + id + "']")).GetElementsByTagName("Numero", NS)[0].InnerText += "0";
					Assert.False(Confere(alterado, i));
				}
			}
			Assert.Equal(new[] { "InfDeclaracaoPrestacaoServico", "InfDeclaracaoPrestacaoServico", "EnviarLoteRpsEnvio" }, lote.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlNode>().Select(a => a.ParentNode.LocalName));
			Assert.Equal("Pedido", cancelamento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0].ParentNode.LocalName);
		}

		[Fact]
		public void XsdRecusaMensagemSemElementoObrigatorio()
		{
			var consulta = plugin.ConverteConsultarLoteRpsEnvio(Apoio.Le<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps.xml"));
			// A null string field is left out by XmlSerializer, so the xsd check has to throw and
			// name Protocolo.
			consulta.Protocolo = null;
			var erro = Assert.Throws<Exception>(() => ValidadorXml.ValidaXML(NS, "nfse_prodata.xsd", Apoio.Xml(consulta)));
			Assert.Contains("Protocolo", erro.Message);
		}

		[Fact]
		public void ConsultaPorFaixaNaoImplementada()
		{
			// The job is called through the interface with no certificate and a URL on port 1. It
			// is expected to return a ConsultarNfseFaixaResposta with code 99 and a
			// not-implemented message.
			var resposta = "";
			((IPluginSolucao)plugin).BeltaroConsultarNfse(Apoio.Le<BeltaroConsultarNfseEnvio>("ConsultarNfse.xml"), "http://127.0.0.1:1/", null, ref resposta);
			var mensagem = Apoio.Resposta(resposta);
			Assert.Equal("ConsultarNfseFaixaResposta", mensagem.Name.LocalName);
			Assert.Equal("99", (string)mensagem.Descendants(Apoio.NS + "Codigo").Single());
			Assert.Contains("Operação ConsultarNfseFaixa não implementada", mensagem.Value);
		}

		[Fact]
		public void CancelamentoLevaSoOsDigitosDoNumero()
		{
			var envio = Apoio.Le<BeltaroCancelarNfseEnvio>("CancelarNfse.xml");
			// The sample number gives 1, and a number with a separator, 2022/15, is expected to
			// become 202215, only its digits.
			Assert.Equal("1", plugin.ConverteCancelarNfseEnvio(envio).Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
			envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = "2022/15";
			Assert.Equal("202215", plugin.ConverteCancelarNfseEnvio(envio).Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
		}

		[Fact]
		public void ConversoresDaFaixa()
		{
			var envio = plugin.ConverteConsultarNfseEnvio(Apoio.Le<BeltaroConsultarNfseEnvio>("ConsultarNfse.xml"));
			Assert.Equal(nfse_prodata.ItemChoiceType.Cnpj, envio.Prestador.CpfCnpj.ItemElementName);
			Assert.Equal(new[] { "11222333000181", "12345", "1", "10" }, new[] { envio.Prestador.CpfCnpj.Item, envio.Prestador.InscricaoMunicipal, envio.Faixa.NumeroNfseInicial, envio.Faixa.NumeroNfseFinal });

			// This hand-written reply holds only what the conversion reads. It has no Aliquota or
			// ValorIss, so those flags stay false after deserializing.
			var xml = "<ConsultarNfseFaixaResposta xmlns=\"" + NS + "\"><ListaNfse><CompNfse><Nfse><InfNfse Id=\"n7\"><Numero>7</Numero><CodigoVerificacao>AB12</CodigoVerificacao><DataEmissao>2022-07-06T10:00:00</DataEmissao>"
				+ "<ValoresNfse><BaseCalculo>100.00</BaseCalculo><ValorLiquidoNfse>95.00</ValorLiquidoNfse></ValoresNfse><PrestadorServico><Endereco><Endereco>Rua A</Endereco><CodigoPais>1058</CodigoPais></Endereco></PrestadorServico></InfNfse></Nfse></CompNfse></ListaNfse></ConsultarNfseFaixaResposta>";
			var resposta = plugin.ConverteConsultarNfseResposta((nfse_prodata.ConsultarNfseFaixaResposta)new XmlSerializer(typeof(nfse_prodata.ConsultarNfseFaixaResposta)).Deserialize(new StringReader(xml)));
			var nfse = ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)resposta.Item).CompNfse.Single().Nfse.InfNfse;
			Assert.Equal(new[] { "7", "AB12", "Rua A" }, new[] { nfse.Numero, nfse.CodigoVerificacao, nfse.EnderecoPrestadorServico.Endereco });
			// The string CodigoPais 1058 from Prodata is expected as an int on the nfsetipos side,
			// with its Specified flag set.
			Assert.Equal(1058, nfse.EnderecoPrestadorServico.CodigoPais);
			Assert.True(nfse.EnderecoPrestadorServico.CodigoPaisSpecified);
			Assert.Equal(95.00m, nfse.ValoresNfse.ValorLiquidoNfse);
		}
	}
}
