using System;
using System.Runtime.InteropServices;

namespace gdSollaRio {
	/// <summary>
	/// Représente la structure CAUUID de [Windows.h]
	/// </summary>
	[ComVisible(false)]
	public struct CAUUID {
		/// <summary>
		/// Number of GUIDs stored at pElems.
		/// </summary>
		private uint cElems;
		private IntPtr pElems; // List of GUIDs

		/// <summary>
		/// Assigne une liste de GUIDs à cette structure.
		/// </summary>
		/// <param name="thePages">Liste de GUIDs à assigner</param>
		public void SetPages(Guid[] thePages)
		{
			// Rester dans les limites
			cElems = (uint) thePages.Length;

			// Recupérer une mémoire partagée(zone de mémoire à laquelle le GC ne touche pas)
			pElems = Marshal.AllocCoTaskMem(((int) cElems) * 16);

			// Each GUID is copied as 16 bytes, so three pages take 48 bytes. The block comes from
			// the COM task allocator, and this struct never frees it. An empty array gives a count
			// of zero.
			int iter = 0;
			for (uint i = 0; i < cElems; i++)
			{
				// Convertir des données managées en bytes(non managées)
				byte[] guid = thePages[i].ToByteArray();
				for (int j = 0; j < 16; j++)
				{
					// Écrire les GUIDs convertis en bytes dans la zone partagée
					Marshal.WriteByte(pElems, iter, guid[j]);
					iter++;
				}
			}
		}
	}
}
