/*
 * Checks that SamplePlugin's IPersistStreamInit members keep the host's contract: Load reads the
 * settings from a stream, a change makes IsDirty report dirty, and Save writes the same bytes back
 * and clears the flag. MemoryUCOMIStream backs the host's stream with a MemoryStream; only Read
 * and Write work, and every other member throws NotImplementedException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace gdSollaRio.Tests {
	/// <summary>
	/// The host's stream for IPersistStreamInit, over a MemoryStream.
	/// </summary>
#pragma warning disable 618
	class MemoryUCOMIStream : UCOMIStream {
		public readonly MemoryStream Stream;

		/// <summary>
		/// The data is copied in and the position rewound to 0, so Load reads from the first byte.
		/// </summary>
		public MemoryUCOMIStream(byte[] data) {
			Stream = new MemoryStream();
			Stream.Write(data, 0, data.Length);
			Stream.Position = 0;
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead) {
			int read = Stream.Read(pv, 0, cb);
			// pcbRead may be a null pointer; when given, it gets the count actually read, which is
			// less than cb at the end of the stream.
			if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, read);
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten) {
			Stream.Write(pv, 0, cb);
			// MemoryStream.Write writes all cb bytes or throws, so cb is the written count.
			if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
		}

		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotImplementedException(); }
		public void SetSize(long libNewSize) { throw new NotImplementedException(); }
		public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotImplementedException(); }
		public void Commit(int grfCommitFlags) { throw new NotImplementedException(); }
		public void Revert() { throw new NotImplementedException(); }
		public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotImplementedException(); }
		public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotImplementedException(); }
		public void Stat(out STATSTG pstatstg, int grfStatFlag) { throw new NotImplementedException(); }
		public void Clone(out UCOMIStream ppstm) { throw new NotImplementedException(); }
	}

	[Collection("plugin")]
	public class PersistenceTests {
		[Fact]
		public void LoadSaveAndIsDirtyKeepTheHostsContract() {
			byte[] settings = { 1, 0, 0, 0, 7, 0, 0, 0 }; // version 1, itemStart 7
			SamplePlugin plugin = new SamplePlugin();
			plugin.Load(new MemoryUCOMIStream(settings));
			Assert.Equal(7, plugin.ItemStart);

			// The test expects Save to write the eight loaded bytes unchanged even after this
			// change.
			plugin.MaxNumberOfItems = 10;
			Assert.Equal(0u, plugin.IsDirty()); // S_OK: dirty
			MemoryUCOMIStream saved = new MemoryUCOMIStream(new byte[0]);
			// Passing true as fClearDirty is what makes the IsDirty below report clean.
			plugin.Save(saved, true);
			Assert.Equal(settings, saved.Stream.ToArray());
			Assert.Equal(1u, plugin.IsDirty()); // S_FALSE: clean
		}
	}
#pragma warning restore 618
}
