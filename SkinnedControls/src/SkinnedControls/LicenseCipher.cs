/*
 * Encrypts and decrypts license bytes with TripleDES under a key built from CPU identifiers and an
 * IV built from the current Windows user name, so data encrypted on one machine for one user
 * decrypts only where both match. Both public methods run their transform through one private
 * helper, which reports any failure with a message box and returns null.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Principal; 
using System.Security.Cryptography;
using System.Windows.Forms;

namespace SkinnedControls
{
	[Author("Alex Moreno")]
	public class LicenseCipher
	{		
		/// <summary>
		/// Shared by every call; it only creates transforms, and each call passes a new key and IV.
		/// </summary>
		private static TripleDESCryptoServiceProvider key = new TripleDESCryptoServiceProvider();
		
		/// <summary>
		/// Private, so the class is used only through its static methods.
		/// </summary>
		private LicenseCipher() 
		{ 			
		}

		private static byte[] Key()
		{
			// PadRight pads to at least 24 characters but never shortens, so a longer id gives
			// more key bytes; if the encoding gives one byte per character, 24 characters make a
			// 24-byte key.
			string id = (Win32CPU.CPUId + Win32CPU.CPUId2).PadRight(24,'0');
			return Hashing.TextEncoding.GetBytes(id); 
		}

		private static byte[] Iv()
		{
			// Pads to 8 characters, one TripleDES block if each character encodes to one byte; for
			// example a 5-character name gets three '0' characters appended.
			string id = ((String)WindowsIdentity.GetCurrent().Name).PadRight(8,'0');
			return Hashing.TextEncoding.GetBytes(id); 
		}

		public static byte[] Encrypt(byte[] data) 
		{
			// CreateEncryptor runs before the helper's try block, so a key or IV it rejects throws
			// to the caller instead of showing the message box.
			byte[] ret = LicenseCipher.Encrypt(data, key.CreateEncryptor(Key(),Iv()));
			return ret;
		}

		public static byte[] Decrypt(byte[] data) 
		{
			// Uses the same helper as encryption, since the helper only pushes data through
			// whichever transform it is given.
			byte[] ret = LicenseCipher.Encrypt(data, key.CreateDecryptor(Key(),Iv()));
			return ret;
		}

		private static byte[] Encrypt(byte[] data, ICryptoTransform cryptoTransform)
		{
			try
			{
				MemoryStream memStr = new MemoryStream();
				CryptoStream encStream = new CryptoStream(memStr, cryptoTransform, CryptoStreamMode.Write);
				encStream.Write(data, 0, data.Length);
				// Writes the last padded block; without it the memory stream would lack the final
				// block.
				encStream.FlushFinalBlock();
				byte[] output = new byte[memStr.Length];
				memStr.Position = 0;
				memStr.Read(output, 0, (int)(memStr.Length)); 
				return output;
			} 
			catch (Exception) 
			{
				// Any failure lands here, including null data and a wrong key or IV, which usually
				// makes decryption fail its padding check, so callers must handle a null result.
				MessageBox.Show("A change in the hardware configuration was detected, please reinsert password","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}

			return null;
		}						
	}
}
