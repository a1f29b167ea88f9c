/*
 * Validates an in-memory document against an xsd loaded from the executable's folder, not from the
 * working directory.
 */
namespace nfsecomum {
	using System;
	using System.IO;
	using System.Xml;
	using System.Xml.Schema;

	// validacao do XML contra o xsd que esta na pasta do programa
	public static class ValidadorXml {
		public static void ValidaXML(string ns, string arquivoXsd, XmlDocument xml)
		{
			var erros = "";
			var config = new XmlReaderSettings();
			config.ValidationType = ValidationType.Schema;
			config.Schemas.Add(ns, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, arquivoXsd));
			// The handler gathers errors instead of throwing them, so the read loop reaches the
			// end and one exception lists them all.
			config.ValidationEventHandler += (origem, e) => erros += e.Message + Environment.NewLine;
			using (var leitor = XmlReader.Create(new XmlNodeReader(xml), config)) {
				while (leitor.Read()) { }
			}
			if (erros != "") throw new Exception("XML inválido para " + arquivoXsd + ":" + Environment.NewLine + erros);
		}
	}
}
