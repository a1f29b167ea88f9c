/*
 * Root envelopes read from the request file. Each wraps one nfse.xsd message under an element
 * named like its type, all in the Abrasf.NS namespace. The lot envelope adds per-RPS extras beside
 * that message.
 */
namespace nfsecomum {
	using System.Xml.Serialization;
	using nfsetipos;

	// envelopes do gateway: a mensagem ABRASF e os complementos de cada RPS, na ordem da ListaRps
	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class BeltaroEnviarLoteRpsEnvio {
		public EnviarLoteRpsEnvio EnviarLoteRpsEnvio;
		/// <summary>
		/// Each entry is written as a bare, repeated ComplementoRps element with no list wrapper
		/// around the entries.
		/// </summary>
		[XmlElement("ComplementoRps")]
		public BeltaroComplementoRps[] ComplementoRps;
		[XmlElement("ComplementoServicos")]
		public BeltaroComplementoServico[] ComplementoServicos;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class BeltaroComplementoRps {
		public tcIdentificacaoRps IdentificacaoRps;
	}

	[XmlType(Namespace = Abrasf.NS)]
	public class BeltaroComplementoServico {
		public tcDadosServico Servico;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class BeltaroConsultarLoteRpsEnvio {
		public ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class BeltaroConsultarNfseRpsEnvio {
		public ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class BeltaroConsultarNfseEnvio {
		/// <summary>
		/// The inner element is named ConsultarNfseFaixaEnvio, not ConsultarNfseEnvio, because it
		/// follows the field name.
		/// </summary>
		public ConsultarNfseFaixaEnvio ConsultarNfseFaixaEnvio;
	}

	[XmlType(Namespace = Abrasf.NS)]
	[XmlRoot(Namespace = Abrasf.NS, IsNullable = false)]
	public class BeltaroCancelarNfseEnvio {
		public CancelarNfseEnvio CancelarNfseEnvio;
	}
}
