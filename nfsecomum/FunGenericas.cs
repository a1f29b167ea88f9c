namespace Funcoes {
	using System.Linq;

	public static class FunGenericas {
		// numero da NFS-e como o municipio conhece: so os digitos, sem zeros a esquerda
		public static string retornaNumeroNfse(string numero)
		{
			return new string(numero.Where(char.IsDigit).ToArray()).TrimStart('0');
		}
	}
}
