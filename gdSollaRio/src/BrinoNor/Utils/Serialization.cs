using System;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BrinoNor.Utils {
	public class Serialization {
		/// <summary>
		/// Copies the whole stream into an array of exactly its length.
		/// </summary>
		public static byte[] SerializeObject(object obj) {
			MemoryStream memory = new MemoryStream();

			BinaryFormatter format = new BinaryFormatter();
			format.Serialize(memory, obj);

			memory.Position = 0;

			byte[] buffer = new byte[memory.Length];

			memory.Read(buffer, 0, buffer.Length);
			memory.Close();

			return buffer;
		}

		/// <summary>
		/// Latin-1 maps each byte to one character and back, so any serialized form survives.
		/// </summary>
		public static string ByteToString(byte[] buffer) {
			return System.Text.Encoding.GetEncoding("iso-8859-1").GetString(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Reads only the count bytes that begin at start.
		/// </summary>
		public static object DeserializeObject(byte[] buffer, int start, int count) {
			MemoryStream memory = new MemoryStream(buffer, start, count);

			BinaryFormatter format = new BinaryFormatter();
			// Every type name in the stream, whatever its assembly, binds to Category, except the
			// Bitmap of a category's downloaded image.
			format.Binder = new CategoryDeserializationBinder();
			object result = format.Deserialize(memory);

			memory.Close();

			return result;
		}

		/// <summary>
		/// Expects a string from ByteToString, whose Latin-1 bytes are the serialized form.
		/// </summary>
		public static object DeserializeObject(string binaryData) {
			byte[] buffer = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(binaryData);
			return DeserializeObject(buffer, 0, buffer.Length);
		}
	}

	sealed class CategoryDeserializationBinder : SerializationBinder  {
		public override Type BindToType(
			string assemblyName, string typeName) {
			if (typeName == typeof(System.Drawing.Bitmap).FullName) return typeof(System.Drawing.Bitmap);
			return typeof(gdSollaRio.Category);
		}
	} 
}
