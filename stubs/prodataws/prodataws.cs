// STAND-IN: substituto do web service de NFS-e da Prodata (NfseWSService), que e um servidor do municipio e
// nao se tem aqui. Atende em http://127.0.0.1:PORTA/ as quatro operacoes SOAP que proxy_prodata.NfseWSService
// chama, com o estado em memoria: confere as assinaturas, emite as NFS-e com os valores calculados do RPS,
// responde as consultas e cancela. Uso: mono prodataws.exe PORTA
namespace prodataws {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Net;
	using System.Security.Cryptography.Xml;
	using System.Text;
	using System.Threading;
	using System.Xml;
	using System.Xml.Linq;

	public class ServidorProdata {
		private static readonly XNamespace ns = "http://www.abrasf.org.br/nfse.xsd";
		private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
		private static readonly XNamespace servico = "http://services.nfse";
		private readonly HttpListener ouvinte = new HttpListener();
		private readonly List<Nota> notas = new List<Nota>();
		private readonly Dictionary<string, List<Nota>> lotes = new Dictionary<string, List<Nota>>();

		private class Nota {
			public string Rps;
			public string Prestador;
			public string Numero;
			public XElement CompNfse;
			public bool Cancelada;
		}

		public ServidorProdata(int porta)
		{
			ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
		}

		public static void Main(string[] args)
		{
			new ServidorProdata(int.Parse(args[0])).Inicia();
			Console.WriteLine("prodataws atendendo em http://127.0.0.1:" + args[0] + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		public void Inicia()
		{
			ouvinte.Start();
			new Thread(Atende) { IsBackground = true }.Start();
		}

		private void Atende()
		{
			while (ouvinte.IsListening) {
				HttpListenerContext contexto;
				try {
					contexto = ouvinte.GetContext();
				}
				catch (Exception) {
					return;
				}
				XElement corpo;
				try {
					var pedido = XDocument.Load(contexto.Request.InputStream).Root.Element(soap + "Body").Elements().First();
					var operacao = pedido.Name.LocalName.Replace("Request", "");
					string saida;
					lock (notas) saida = Processa(operacao, pedido.Elements().First(e => e.Name.LocalName == "nfseDadosMsg").Value);
					corpo = new XElement(servico + (operacao + "Response"), new XElement(servico + "outputXML", saida));
				}
				catch (Exception e) {
					contexto.Response.StatusCode = 500;
					corpo = new XElement(soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
				}
				var bytes = Encoding.UTF8.GetBytes(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", corpo)).ToString(SaveOptions.DisableFormatting));
				contexto.Response.ContentType = "text/xml; charset=utf-8";
				contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
				contexto.Response.Close();
			}
		}

		private string Processa(string operacao, string dados)
		{
			var xml = new XmlDocument();
			xml.PreserveWhitespace = true;
			xml.LoadXml(dados);
			var raiz = XElement.Parse(dados);
			var resposta = raiz.Name.LocalName.Replace("Envio", "Resposta");
			foreach (XmlElement assinatura in xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)) {
				var verificador = new SignedXml(xml);
				verificador.LoadXml(assinatura);
				if (!verificador.CheckSignature()) return Erro(resposta, "E505", "Assinatura inválida.", "Assine o elemento " + assinatura.ParentNode.LocalName + " com o certificado da empresa.");
			}
			switch (operacao) {
				case "RecepcionarLoteRps": return RecepcionaLote(raiz, resposta);
				case "ConsultarLoteRps": return ConsultaLote(raiz);
				case "ConsultarNfsePorRps": return ConsultaNfseRps(raiz);
				case "CancelarNfse": return Cancela(raiz);
			}
			throw new Exception("Operação " + operacao + " desconhecida.");
		}

		private string RecepcionaLote(XElement raiz, string resposta)
		{
			var lote = raiz.Element(ns + "LoteRps");
			var declaracoes = lote.Element(ns + "ListaRps").Elements(ns + "Rps").Select(r => r.Element(ns + "InfDeclaracaoPrestacaoServico")).ToList();
			var novas = declaracoes.Select(d => new Nota { Rps = ChaveRps(d.Element(ns + "Rps").Element(ns + "IdentificacaoRps")), Prestador = (string)d.Element(ns + "Prestador").Element(ns + "CpfCnpj") }).ToList();
			var erros = novas.Where(nova => notas.Any(n => n.Rps == nova.Rps && n.Prestador == nova.Prestador))
				.Select(nova => Mensagem("E10", "RPS " + nova.Rps + " já informado.", "Envie um RPS com outro número.")).ToList();
			if (erros.Count > 0) return new XElement(ns + resposta, new XElement(ns + "ListaMensagemRetorno", erros)).ToString();

			var emitidas = novas.Zip(declaracoes, Emite).ToList();
			var protocolo = (lotes.Count + 1).ToString();
			lotes[protocolo] = emitidas;
			var saida = new XElement(ns + resposta, new XElement(ns + "NumeroLote", (string)lote.Element(ns + "NumeroLote")), new XElement(ns + "DataRecebimento", DateTime.Now.ToString("s")), new XElement(ns + "Protocolo", protocolo));
			if (raiz.Name.LocalName == "EnviarLoteRpsSincronoEnvio") saida.Add(new XElement(ns + "ListaNfse", emitidas.Select(n => n.CompNfse)));
			return saida.ToString();
		}

		private Nota Emite(Nota nota, XElement declaracao)
		{
			var servico = declaracao.Element(ns + "Servico");
			var valores = servico.Element(ns + "Valores");
			Func<string, decimal> valor = nome => valores.Element(ns + nome) == null ? 0 : decimal.Parse(valores.Element(ns + nome).Value, CultureInfo.InvariantCulture);
			var baseCalculo = valor("ValorServicos") - valor("ValorDeducoes") - valor("DescontoIncondicionado");
			var valorIss = Math.Round(baseCalculo * valor("Aliquota") / 100, 2, MidpointRounding.AwayFromZero);
			var retencoes = valor("ValorPis") + valor("ValorCofins") + valor("ValorInss") + valor("ValorIr") + valor("ValorCsll") + valor("OutrasRetencoes") + ((string)servico.Element(ns + "IssRetido") == "1" ? valorIss : 0);
			var liquido = valor("ValorServicos") - retencoes - valor("DescontoIncondicionado") - valor("DescontoCondicionado");
			nota.Numero = (notas.Count + 1).ToString();
			nota.CompNfse = new XElement(ns + "CompNfse", new XElement(ns + "Nfse", new XElement(ns + "InfNfse", new XAttribute("Id", "nfse" + nota.Numero),
				new XElement(ns + "Numero", nota.Numero),
				new XElement(ns + "CodigoVerificacao", Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper()),
				new XElement(ns + "DataEmissao", DateTime.Now.ToString("s")),
				new XElement(ns + "ValoresNfse",
					new XElement(ns + "BaseCalculo", Valor(baseCalculo)),
					new XElement(ns + "Aliquota", Valor(valor("Aliquota"))),
					new XElement(ns + "ValorIss", Valor(valorIss)),
					new XElement(ns + "ValorLiquidoNfse", Valor(liquido))),
				new XElement(ns + "DeclaracaoPrestacaoServico", declaracao))));
			notas.Add(nota);
			return nota;
		}

		private string ConsultaLote(XElement raiz)
		{
			var protocolo = (string)raiz.Element(ns + "Protocolo");
			List<Nota> emitidas;
			if (!lotes.TryGetValue(protocolo, out emitidas)) return new XElement(ns + "ConsultarLoteRpsResposta", new XElement(ns + "Situacao", 1), new XElement(ns + "ListaMensagemRetorno", Mensagem("E86", "Protocolo " + protocolo + " não encontrado.", "Informe o protocolo recebido no envio do lote."))).ToString();
			return new XElement(ns + "ConsultarLoteRpsResposta", new XElement(ns + "Situacao", 4), new XElement(ns + "ListaNfse", emitidas.Select(n => n.CompNfse))).ToString();
		}

		private string ConsultaNfseRps(XElement raiz)
		{
			var rps = ChaveRps(raiz.Element(ns + "IdentificacaoRps"));
			var nota = notas.FirstOrDefault(n => n.Rps == rps && n.Prestador == (string)raiz.Element(ns + "Prestador").Element(ns + "CpfCnpj"));
			if (nota == null) return Erro("ConsultarNfseRpsResposta", "E92", "RPS " + rps + " não encontrado.", "Informe um RPS já convertido em NFS-e.");
			return new XElement(ns + "ConsultarNfseRpsResposta", nota.CompNfse).ToString();
		}

		private string Cancela(XElement raiz)
		{
			var pedido = raiz.Element(ns + "Pedido");
			var identificacao = pedido.Element(ns + "InfPedidoCancelamento").Element(ns + "IdentificacaoNfse");
			var numero = (string)identificacao.Element(ns + "Numero");
			var nota = notas.FirstOrDefault(n => n.Numero == numero && n.Prestador == (string)identificacao.Element(ns + "CpfCnpj"));
			if (nota == null) return Erro("CancelarNfseResposta", "E78", "NFS-e " + numero + " não encontrada.", "Informe o número de uma NFS-e emitida.");
			if (nota.Cancelada) return Erro("CancelarNfseResposta", "E79", "NFS-e " + numero + " já está cancelada.", "");
			nota.Cancelada = true;
			return new XElement(ns + "CancelarNfseResposta", new XElement(ns + "RetCancelamento", new XElement(ns + "NfseCancelamento", new XElement(ns + "Confirmacao", pedido, new XElement(ns + "DataHora", DateTime.Now.ToString("s")))))).ToString();
		}

		private static string ChaveRps(XElement identificacao)
		{
			return (string)identificacao.Element(ns + "Serie") + "." + (string)identificacao.Element(ns + "Numero") + "." + (string)identificacao.Element(ns + "Tipo");
		}

		private static string Valor(decimal valor)
		{
			return valor.ToString("0.00", CultureInfo.InvariantCulture);
		}

		private static XElement Mensagem(string codigo, string mensagem, string correcao)
		{
			return new XElement(ns + "MensagemRetorno", new XElement(ns + "Codigo", codigo), new XElement(ns + "Mensagem", mensagem), new XElement(ns + "Correcao", correcao));
		}

		private static string Erro(string resposta, string codigo, string mensagem, string correcao)
		{
			return new XElement(ns + resposta, new XElement(ns + "ListaMensagemRetorno", Mensagem(codigo, mensagem, correcao))).ToString();
		}
	}
}
