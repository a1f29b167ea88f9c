/*
 * Serializer data classes for the nfse.xsd messages: request types such as EnviarLoteRpsEnvio and
 * their replies, built from nested tc* types. XmlSerializer maps fields to child elements in
 * declaration order and [XmlAttribute] fields to attributes. It also uses companion members: bool
 * *Specified fields decide whether an optional value-type element is written, and choice enums
 * pick the element name when several names share one CLR type. The same types sit inside the
 * Beltaro envelopes.
 */
namespace nfsetipos {
	using System;
	using System.Xml.Serialization;

	// layout nacional ABRASF 2.0 (nfse.xsd), classes no estilo do xsd.exe
	internal static class Abrasf {
		/// <summary>
		/// Every XmlType and XmlRoot attribute in these classes and in the envelope classes points
		/// at this constant, so changing it moves all of them to the new namespace at once.
		/// </summary>
		public const string NS = "http://www.abrasf.org.br/nfse.xsd";
	}

	/// <summary>
	/// Selector for tcCpfCnpj. IncludeInSchema=false keeps it a serializer helper only, and Cpf is
	/// member 0, so it is the default.
	/// </summary>
	[XmlType(Namespace = Abrasf.NS, IncludeInSchema = false)]
	public enum ItemChoiceType { Cpf, Cnpj }

	/// <summary>
	/// Member names must equal the element names in EnviarLoteRpsResposta's XmlElement list,
	/// because the serializer matches them by name.
	/// </summary>
	[XmlType(Namespace = Abrasf.NS, IncludeInSchema = false)]
	public enum ItemsChoiceType3 { NumeroLote, DataRecebimento, Protocolo, ListaMensagemRetorno }

	[XmlType(Namespace = Abrasf.NS)]
	public class tcCpfCnpj {
		/// <summary>
		/// Both choices are strings, so only ItemElementName tells them apart. A new tcCpfCnpj with
		/// a CNPJ in Item and the selector left at its default is written as a Cpf element.
		/// </summary>
		[XmlElement("Cpf", typeof(string))]
		[XmlElement("Cnpj", typeof(string))]
		[XmlChoiceIdentifier("ItemElementName")]
		public string Item;
		[XmlIgnore]
		public ItemChoiceType ItemElementName;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class EnviarLoteRpsEnvio {
		public tcLoteRps LoteRps;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcLoteRps {
		public string NumeroLote;
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// This plain int has no Specified partner, so it is always written, 0 included. Nothing
		/// here derives it from the length of ListaRps.
		/// </summary>
		public int QuantidadeRps;
		/// <summary>
		/// Written as a ListaRps wrapper holding one Rps element per entry.
		/// </summary>
		[XmlArrayItem("Rps", IsNullable = false)]
		public tcDeclaracaoPrestacaoServico[] ListaRps;
		/// <summary>
		/// Id and versao are attributes of LoteRps. An element with an Id attribute is what
		/// AssinaXML can pick when called with that attribute name.
		/// </summary>
		[XmlAttribute]
		public string Id;
		[XmlAttribute]
		public string versao;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcDeclaracaoPrestacaoServico {
		public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcInfDeclaracaoPrestacaoServico {
		public tcInfRps Rps;
		/// <summary>
		/// DataType date writes just the calendar day. DateTime fields without it, like
		/// DataEmissao, are written as a full date and time.
		/// </summary>
		[XmlElement(DataType = "date")]
		public DateTime Competencia;
		public tcDadosServico Servico;
		public tcIdentificacaoPrestador Prestador;
		public tcDadosTomador Tomador;
		/// <summary>
		/// Typed as object, so any content fits. A null reference is simply left out on output.
		/// </summary>
		public object Intermediario;
		public object ConstrucaoCivil;
		/// <summary>
		/// sbyte holds the small numeric codes. This one is written only when the Specified flag
		/// below is true, unlike OptanteSimplesNacional and IncentivoFiscal, which are always
		/// written.
		/// </summary>
		public sbyte RegimeEspecialTributacao;
		[XmlIgnore]
		public bool RegimeEspecialTributacaoSpecified;
		public sbyte OptanteSimplesNacional;
		public sbyte IncentivoFiscal;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcInfRps {
		public tcIdentificacaoRps IdentificacaoRps;
		public DateTime DataEmissao;
		public sbyte Status;
		public object RpsSubstituido;
		[XmlAttribute]
		public string Id;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcIdentificacaoRps {
		public string Numero;
		public string Serie;
		public sbyte Tipo;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcDadosServico {
		public tcValoresDeclaracaoServico Valores;
		public sbyte IssRetido;
		public sbyte ResponsavelRetencao;
		[XmlIgnore]
		public bool ResponsavelRetencaoSpecified;
		public string ItemListaServico;
		/// <summary>
		/// CodigoCnae, ResponsavelRetencao and MunicipioIncidencia appear only when their Specified
		/// flag is set. CodigoMunicipio has no flag, so it always appears, as 0 if unset.
		/// </summary>
		public int CodigoCnae;
		[XmlIgnore]
		public bool CodigoCnaeSpecified;
		public string CodigoTributacaoMunicipio;
		public string Discriminacao;
		public int CodigoMunicipio;
		public string CodigoPais;
		public sbyte ExigibilidadeISS;
		public int MunicipioIncidencia;
		[XmlIgnore]
		public bool MunicipioIncidenciaSpecified;
		public string NumeroProcesso;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcValoresDeclaracaoServico {
		/// <summary>
		/// Only ValorServicos is unconditional; each other amount needs its Specified flag. For
		/// example, ValorIss = 50 with ValorIssSpecified false leaves ValorIss out of the XML.
		/// </summary>
		public decimal ValorServicos;
		public decimal ValorDeducoes;
		[XmlIgnore]
		public bool ValorDeducoesSpecified;
		public decimal ValorPis;
		[XmlIgnore]
		public bool ValorPisSpecified;
		public decimal ValorCofins;
		[XmlIgnore]
		public bool ValorCofinsSpecified;
		public decimal ValorInss;
		[XmlIgnore]
		public bool ValorInssSpecified;
		public decimal ValorIr;
		[XmlIgnore]
		public bool ValorIrSpecified;
		public decimal ValorCsll;
		[XmlIgnore]
		public bool ValorCsllSpecified;
		public decimal OutrasRetencoes;
		[XmlIgnore]
		public bool OutrasRetencoesSpecified;
		public decimal ValorIss;
		[XmlIgnore]
		public bool ValorIssSpecified;
		public decimal Aliquota;
		[XmlIgnore]
		public bool AliquotaSpecified;
		public decimal DescontoIncondicionado;
		[XmlIgnore]
		public bool DescontoIncondicionadoSpecified;
		public decimal DescontoCondicionado;
		[XmlIgnore]
		public bool DescontoCondicionadoSpecified;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcIdentificacaoPrestador {
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcDadosTomador {
		public tcIdentificacaoTomador IdentificacaoTomador;
		public string RazaoSocial;
		public tcEndereco Endereco;
		public tcContato Contato;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcIdentificacaoTomador {
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcEndereco {
		public string Endereco;
		public string Numero;
		public string Complemento;
		public string Bairro;
		/// <summary>
		/// Address codes follow the same rule: CodigoMunicipio and CodigoPais are omitted unless
		/// flagged, and string fields are omitted when null.
		/// </summary>
		public int CodigoMunicipio;
		[XmlIgnore]
		public bool CodigoMunicipioSpecified;
		public string Uf;
		public int CodigoPais;
		[XmlIgnore]
		public bool CodigoPaisSpecified;
		public string Cep;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcContato {
		public string Telefone;
		public string Email;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class EnviarLoteRpsResposta {
		/// <summary>
		/// Items and ItemsElementName are parallel arrays: entry i of the enum array names the
		/// element for entry i of Items. Both arrays must therefore have the same length and order.
		/// </summary>
		[XmlElement("NumeroLote", typeof(string))]
		[XmlElement("DataRecebimento", typeof(DateTime))]
		[XmlElement("Protocolo", typeof(string))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;
		[XmlIgnore]
		public ItemsChoiceType3[] ItemsElementName;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class ListaMensagemRetorno {
		[XmlElement("MensagemRetorno")]
		public tcMensagemRetorno[] MensagemRetorno;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcMensagemRetorno {
		public string Codigo;
		public string Mensagem;
		public string Correcao;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class ListaMensagemRetornoLote {
		[XmlElement("MensagemRetorno")]
		public tcMensagemRetornoLote[] MensagemRetorno;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcMensagemRetornoLote {
		public tcIdentificacaoRps IdentificacaoRps;
		public string Codigo;
		public string Mensagem;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class ConsultarLoteRpsEnvio {
		public tcIdentificacaoPrestador Prestador;
		public string Protocolo;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class ConsultarLoteRpsResposta {
		public sbyte Situacao;
		/// <summary>
		/// The three element types differ, so the runtime type of Item chooses the element name and
		/// no choice enum is needed. Situacao is always written before it.
		/// </summary>
		[XmlElement("ListaNfse", typeof(ConsultarLoteRpsRespostaListaNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote))]
		public object Item;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class ConsultarLoteRpsRespostaListaNfse {
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcCompNfse {
		public tcNfse Nfse;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcNfse {
		public tcInfNfse InfNfse;
		[XmlAttribute]
		public string versao;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcInfNfse {
		public string Numero;
		public string CodigoVerificacao;
		public DateTime DataEmissao;
		public object NfseSubstituida;
		public object OutrasInformacoes;
		public tcValoresNfse ValoresNfse;
		public decimal ValorCredito;
		[XmlIgnore]
		public bool ValorCreditoSpecified;
		public tcEndereco EnderecoPrestadorServico;
		public tcIdentificacaoOrgaoGerador OrgaoGerador;
		public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
		[XmlAttribute]
		public string Id;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcValoresNfse {
		public decimal BaseCalculo;
		[XmlIgnore]
		public bool BaseCalculoSpecified;
		public decimal Aliquota;
		[XmlIgnore]
		public bool AliquotaSpecified;
		public decimal ValorIss;
		[XmlIgnore]
		public bool ValorIssSpecified;
		/// <summary>
		/// ValorLiquidoNfse has no Specified flag and is always written, while the three amounts
		/// above it are optional.
		/// </summary>
		public decimal ValorLiquidoNfse;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcIdentificacaoOrgaoGerador {
		public int CodigoMunicipio;
		public string Uf;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class ConsultarNfseRpsEnvio {
		public tcIdentificacaoRps IdentificacaoRps;
		public tcIdentificacaoPrestador Prestador;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class ConsultarNfseRpsResposta {
		/// <summary>
		/// Holds either one CompNfse or a ListaMensagemRetorno, told apart by runtime type.
		/// </summary>
		[XmlElement("CompNfse", typeof(tcCompNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class ConsultarNfseFaixaEnvio {
		public tcIdentificacaoPrestador Prestador;
		public ConsultarNfseFaixaEnvioFaixa Faixa;
		/// <summary>
		/// The numbers and the page are kept as strings, so they go out exactly as given, leading
		/// zeros included.
		/// </summary>
		public string Pagina;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class ConsultarNfseFaixaEnvioFaixa {
		public string NumeroNfseInicial;
		public string NumeroNfseFinal;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class ConsultarNfseFaixaResposta {
		[XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class ConsultarNfseFaixaRespostaListaNfse {
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class CancelarNfseEnvio {
		public tcPedidoCancelamento Pedido;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcPedidoCancelamento {
		public tcInfPedidoCancelamento InfPedidoCancelamento;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcInfPedidoCancelamento {
		public tcIdentificacaoNfse IdentificacaoNfse;
		/// <summary>
		/// CodigoCancelamento is written only when CodigoCancelamentoSpecified is true, and Id is
		/// written as an attribute of InfPedidoCancelamento.
		/// </summary>
		public sbyte CodigoCancelamento;
		[XmlIgnore]
		public bool CodigoCancelamentoSpecified;
		[XmlAttribute]
		public string Id;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcIdentificacaoNfse {
		public string Numero;
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		public int CodigoMunicipio;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class CancelarNfseResposta {
		[XmlElement("RetCancelamento", typeof(RetCancelamento))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class RetCancelamento {
		/// <summary>
		/// Each entry becomes one NfseCancelamento element directly under RetCancelamento, with no
		/// extra list wrapper.
		/// </summary>
		[XmlElement("NfseCancelamento")]
		public tcCancelamentoNfse[] NfseCancelamento;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcCancelamentoNfse {
		public tcConfirmacaoCancelamento Confirmacao;
		[XmlAttribute]
		public string versao;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class tcConfirmacaoCancelamento {
		public tcPedidoCancelamento Pedido;
		/// <summary>
		/// Written as a full date and time, since no DataType is set.
		/// </summary>
		public DateTime DataHora;
	}
}
