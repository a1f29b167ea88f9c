/*
 * Describes the Prodata NFS-e messages as XmlSerializer classes. Each XmlRoot class is one request
 * or one response, built from nested tc* types, and every type is bound to Prodata.NS, so all
 * elements come out qualified in that namespace. Requests are filled field by field and then
 * serialized. Responses are deserialized, and their object-typed Item fields are told apart by
 * runtime type. An optional value-type element is written only when its matching *Specified flag
 * is true, and a choice element takes its tag from an XmlChoiceIdentifier enum. XmlSerializer
 * writes the fields in declaration order, which has to follow the xsd sequence.
 */
namespace nfse_prodata {
	using System;
	using System.Xml.Serialization;

	// layout da Prodata (nfse_prodata.xsd), classes no estilo do xsd.exe
	internal static class Prodata {
		/// <summary>
		/// Every XmlType and XmlRoot below points here, so changing this value moves every element
		/// out of the namespace the xsd validates.
		/// </summary>
		public const string NS = "http://www.abrasf.org.br/nfse.xsd";
	}

	/// <summary>
	/// Holds the element names for tcCpfCnpj.Item, and IncludeInSchema false keeps this helper enum
	/// out of any generated schema. Its default value is Cpf, so a tcCpfCnpj whose ItemElementName
	/// is never set writes its number as Cpf even when it holds a CNPJ.
	/// </summary>
	[XmlType(Namespace = Prodata.NS, IncludeInSchema = false)]
	public enum ItemChoiceType { Cpf, Cnpj }

	/// <summary>
	/// These names run parallel to EnviarLoteRpsResposta.Items: the entry in Items[i] is written
	/// under the name held in ItemsElementName[i].
	/// </summary>
	[XmlType(Namespace = Prodata.NS, IncludeInSchema = false)]
	public enum ItemsChoiceType3 { NumeroLote, DataRecebimento, Protocolo, ListaMensagemRetorno }

	[XmlType(Namespace = Prodata.NS)]
	public class tcCpfCnpj {
		/// <summary>
		/// Cpf and Cnpj both carry a string, so XmlSerializer cannot pick the tag by type. It uses
		/// ItemElementName to choose the tag on write, and on read it sets ItemElementName from the
		/// tag it finds.
		/// </summary>
		[XmlElement("Cpf", typeof(string))]
		[XmlElement("Cnpj", typeof(string))]
		[XmlChoiceIdentifier("ItemElementName")]
		public string Item;
		[XmlIgnore]
		public ItemChoiceType ItemElementName;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class EnviarLoteRpsEnvio {
		public tcLoteRps LoteRps;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcLoteRps {
		public string NumeroLote;
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// QuantidadeRps is a field of its own and is not computed from ListaRps, so whoever fills
		/// the lot sets both; for example, two Rps entries need QuantidadeRps = 2.
		/// </summary>
		public int QuantidadeRps;
		/// <summary>
		/// This array is written as a ListaRps wrapper with one Rps child per entry, and null
		/// entries are not allowed in it.
		/// </summary>
		[XmlArrayItem("Rps", IsNullable = false)]
		public tcDeclaracaoPrestacaoServico[] ListaRps;
		[XmlAttribute]
		public string Id;
		[XmlAttribute]
		public string versao;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcDeclaracaoPrestacaoServico {
		public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcInfDeclaracaoPrestacaoServico {
		public tcInfRps Rps;
		/// <summary>
		/// DataType date writes only the calendar day, for example 2022-07-06, and drops the time
		/// part of Competencia.
		/// </summary>
		[XmlElement(DataType = "date")]
		public DateTime Competencia;
		public tcDadosServico Servico;
		public tcIdentificacaoPrestador Prestador;
		public tcDadosTomador Tomador;
		/// <summary>
		/// Intermediario here and RpsSubstituido in tcInfRps are typed as object, and a null
		/// reference field is simply left out of the XML.
		/// </summary>
		public object Intermediario;
		/// <summary>
		/// RegimeEspecialTributacao is written only when RegimeEspecialTributacaoSpecified is true.
		/// OptanteSimplesNacional and IncentivoFiscal have no flag, so they are always written, as
		/// 0 if never set.
		/// </summary>
		public sbyte RegimeEspecialTributacao;
		[XmlIgnore]
		public bool RegimeEspecialTributacaoSpecified;
		public sbyte OptanteSimplesNacional;
		public sbyte IncentivoFiscal;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcInfRps {
		public tcIdentificacaoRps IdentificacaoRps;
		/// <summary>
		/// With no DataType, DataEmissao is written as a full dateTime, time included.
		/// </summary>
		public DateTime DataEmissao;
		public sbyte Status;
		public object RpsSubstituido;
		[XmlAttribute]
		public string Id;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcIdentificacaoRps {
		public string Numero;
		public string Serie;
		public sbyte Tipo;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcDadosServico {
		public tcValoresDeclaracaoServico Valores;
		public sbyte IssRetido;
		public sbyte ResponsavelRetencao;
		[XmlIgnore]
		public bool ResponsavelRetencaoSpecified;
		/// <summary>
		/// ItemListaServico is a string, so a code with a dot keeps its form; the conversion test
		/// expects 01.01.
		/// </summary>
		public string ItemListaServico;
		public int CodigoCnae;
		[XmlIgnore]
		public bool CodigoCnaeSpecified;
		public string CodigoTributacaoMunicipio;
		public string Discriminacao;
		public int CodigoMunicipio;
		/// <summary>
		/// CodigoPais is a string so that leading zeros survive; the export RPS in the conversion
		/// test expects 0132.
		/// </summary>
		public string CodigoPais;
		public sbyte ExigibilidadeISS;
		/// <summary>
		/// This element is left out while MunicipioIncidenciaSpecified is false, as the test
		/// expects for the export RPS; otherwise it is written as an int, for example 3550308.
		/// </summary>
		public int MunicipioIncidencia;
		[XmlIgnore]
		public bool MunicipioIncidenciaSpecified;
		public string NumeroProcesso;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcValoresDeclaracaoServico {
		/// <summary>
		/// ValorServicos is the only amount here with no flag, so it is always written. Every other
		/// amount goes out only when its *Specified flag is true, so a nonzero amount whose flag
		/// stays false is silently omitted.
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

	[XmlType(Namespace = Prodata.NS)]
	public class tcIdentificacaoPrestador {
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcDadosTomador {
		public tcIdentificacaoTomador IdentificacaoTomador;
		public string RazaoSocial;
		public tcEndereco Endereco;
		public tcContato Contato;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcIdentificacaoTomador {
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcEndereco {
		public string Endereco;
		public string Numero;
		public string Complemento;
		public string Bairro;
		/// <summary>
		/// CodigoMunicipio is written only when CodigoMunicipioSpecified is true.
		/// </summary>
		public int CodigoMunicipio;
		[XmlIgnore]
		public bool CodigoMunicipioSpecified;
		public string Uf;
		public string CodigoPais;
		public string Cep;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcContato {
		public string Telefone;
		public string Email;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class EnviarLoteRpsResposta {
		/// <summary>
		/// NumeroLote and Protocolo are both strings, so each item's tag comes from
		/// ItemsElementName at the same index. Both arrays must keep the same length and order.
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

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class EnviarLoteRpsSincronoResposta {
		/// <summary>
		/// There is no choice identifier here because the three element types differ. XmlSerializer
		/// picks the tag from Item's runtime type, and a reader tells the outcome apart with a type
		/// test.
		/// </summary>
		[XmlElement("ListaNfse", typeof(EnviarLoteRpsSincronoRespostaListaNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote))]
		public object Item;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class EnviarLoteRpsSincronoRespostaListaNfse {
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class ListaMensagemRetorno {
		/// <summary>
		/// There is no wrapper element here: each message is a MensagemRetorno repeated directly
		/// under ListaMensagemRetorno.
		/// </summary>
		[XmlElement("MensagemRetorno")]
		public tcMensagemRetorno[] MensagemRetorno;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcMensagemRetorno {
		public string Codigo;
		public string Mensagem;
		public string Correcao;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class ListaMensagemRetornoLote {
		[XmlElement("MensagemRetorno")]
		public tcMensagemRetornoLote[] MensagemRetorno;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcMensagemRetornoLote {
		/// <summary>
		/// IdentificacaoRps ties a lot-level message to the RPS it concerns.
		/// </summary>
		public tcIdentificacaoRps IdentificacaoRps;
		public string Codigo;
		public string Mensagem;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class ConsultarLoteRpsEnvio {
		public tcIdentificacaoPrestador Prestador;
		public string Protocolo;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class ConsultarLoteRpsResposta {
		/// <summary>
		/// Situacao has no flag and is always written. The service tests expect 4 once a lot is
		/// processed and 3 when a lot was refused.
		/// </summary>
		public sbyte Situacao;
		[XmlElement("ListaNfse", typeof(ConsultarLoteRpsRespostaListaNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote))]
		public object Item;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class ConsultarLoteRpsRespostaListaNfse {
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcCompNfse {
		public tcNfse Nfse;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcNfse {
		public tcInfNfse InfNfse;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcInfNfse {
		/// <summary>
		/// The NFS-e number is kept as a string, so it is not parsed on read.
		/// </summary>
		public string Numero;
		public string CodigoVerificacao;
		public DateTime DataEmissao;
		public tcValoresNfse ValoresNfse;
		/// <summary>
		/// ValorCredito is read and written only together with ValorCreditoSpecified.
		/// </summary>
		public decimal ValorCredito;
		[XmlIgnore]
		public bool ValorCreditoSpecified;
		/// <summary>
		/// PrestadorServico carries only the address in this layout. The range-query test reads it
		/// back on the nfsetipos side as EnderecoPrestadorServico.
		/// </summary>
		public tcDadosPrestador PrestadorServico;
		public tcIdentificacaoOrgaoGerador OrgaoGerador;
		/// <summary>
		/// This field holds the declaration the NFS-e was issued from. The service tests look here
		/// for ResponsavelRetencao and for the prestador's Cpf.
		/// </summary>
		public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
		[XmlAttribute]
		public string Id;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcDadosPrestador {
		public tcEndereco Endereco;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcValoresNfse {
		/// <summary>
		/// BaseCalculo, Aliquota and ValorIss may be absent, which leaves their flags false on
		/// read. ValorLiquidoNfse below has no flag and is always present, for example 95.00 in the
		/// range-query test.
		/// </summary>
		public decimal BaseCalculo;
		[XmlIgnore]
		public bool BaseCalculoSpecified;
		public decimal Aliquota;
		[XmlIgnore]
		public bool AliquotaSpecified;
		public decimal ValorIss;
		[XmlIgnore]
		public bool ValorIssSpecified;
		public decimal ValorLiquidoNfse;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcIdentificacaoOrgaoGerador {
		public int CodigoMunicipio;
		public string Uf;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class ConsultarNfseRpsEnvio {
		public tcIdentificacaoRps IdentificacaoRps;
		public tcIdentificacaoPrestador Prestador;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class ConsultarNfseRpsResposta {
		/// <summary>
		/// A found RPS returns its CompNfse directly, with no ListaNfse around it, unlike the lot
		/// responses; the other case is told apart by type.
		/// </summary>
		[XmlElement("CompNfse", typeof(tcCompNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class ConsultarNfseFaixaEnvio {
		public tcIdentificacaoPrestador Prestador;
		public ConsultarNfseFaixaEnvioFaixa Faixa;
		public string Pagina;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class ConsultarNfseFaixaEnvioFaixa {
		/// <summary>
		/// The range bounds are strings, and the converter test expects 1 and 10.
		/// </summary>
		public string NumeroNfseInicial;
		public string NumeroNfseFinal;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class ConsultarNfseFaixaResposta {
		[XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class ConsultarNfseFaixaRespostaListaNfse {
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class CancelarNfseEnvio {
		public tcPedidoCancelamento Pedido;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcPedidoCancelamento {
		public tcInfPedidoCancelamento InfPedidoCancelamento;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcInfPedidoCancelamento {
		public tcIdentificacaoNfse IdentificacaoNfse;
		/// <summary>
		/// CodigoCancelamento goes out only when CodigoCancelamentoSpecified is true.
		/// </summary>
		public sbyte CodigoCancelamento;
		[XmlIgnore]
		public bool CodigoCancelamentoSpecified;
		/// <summary>
		/// The cancellation signature references this Id. The test expects that Signature inside
		/// Pedido, the parent of InfPedidoCancelamento.
		/// </summary>
		[XmlAttribute]
		public string Id;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcIdentificacaoNfse {
		public string Numero;
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// CodigoMunicipio has no flag and is always written, as 0 if it was never set.
		/// </summary>
		public int CodigoMunicipio;
	}

	[XmlType(Namespace = Prodata.NS)]
	[XmlRoot(Namespace = Prodata.NS, IsNullable = false)]
	public class CancelarNfseResposta {
		/// <summary>
		/// RetCancelamento and ListaMensagemRetorno have different types, so the tag follows Item's
		/// runtime type.
		/// </summary>
		[XmlElement("RetCancelamento", typeof(tcRetCancelamento))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcRetCancelamento {
		public tcCancelamentoNfse NfseCancelamento;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcCancelamentoNfse {
		public tcConfirmacaoCancelamento Confirmacao;
	}

	[XmlType(Namespace = Prodata.NS)]
	public class tcConfirmacaoCancelamento {
		/// <summary>
		/// The confirmation returns the Pedido that was sent, with its time in DataHora.
		/// </summary>
		public tcPedidoCancelamento Pedido;
		public DateTime DataHora;
	}
}
