namespace nfsecomum {
	using System;
	using System.IO;

	// log do gateway: nfse.log na pasta corrente
	public static class Log {
		private static readonly object trava = new object();

		public static void WriteLine(string s)
		{
			lock (trava) {
				File.AppendAllText("nfse.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + s + Environment.NewLine);
			}
		}
	}
}
