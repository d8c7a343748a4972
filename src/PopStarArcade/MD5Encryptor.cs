/*
 * Hashes testText with MD5 in two ways, as UTF-8 bytes and as one byte per char. It can also post
 * the text, both byte lists and both hashes to serverURL, keeping the reply in responseText. It
 * runs in edit mode as well.
 */
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace PopStarArcade {
	[ExecuteInEditMode]
	public class MD5Encryptor : MonoBehaviour {
		public string testText = string.Empty;
		
		public string multiBytes = string.Empty;
		public string resultText = string.Empty;
		
		public string utf8Bytes = string.Empty;
		public string resultTextUtf8 = string.Empty;
		
		public string responseText;
		public string serverURL;
		
		public void EncodeAndSend() {
			// Both hashes are computed first, because each call fills the byte-list field that
			// ProcessSend then posts.
			resultText = GetMD5Hash(testText, false);
			resultTextUtf8 = GetMD5Hash(testText, true);
			
			if (!string.IsNullOrEmpty(serverURL)) {
				StartCoroutine(ProcessSend());
			}
		}
		
		IEnumerator ProcessSend() {
			WWWForm form = new WWWForm();
			form.AddField("text", testText);
			form.AddField("utf8Bytes", utf8Bytes);
			form.AddField("resultTextUtf8", resultTextUtf8);
			form.AddField("multiBytes", multiBytes);
			form.AddField("resultText", resultText);
			
			WWW www = new WWW(serverURL, form);
			yield return www;
			
			responseText = www.text;
		}
		
		
		public string GetMD5Hash(string input, bool useUtf8) {
			MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
			byte[] buffer;
			
			if (useUtf8) {
				buffer = Encoding.UTF8.GetBytes(input);
				
				utf8Bytes = string.Empty;
				for (int i = 0; i < buffer.Length; ++i) {
					if (i != 0) utf8Bytes += ",";
					utf8Bytes += buffer[i];
				}
			} else {
				multiBytes = string.Empty;
				// Each char is cut to its low byte, so 'A' (65) stays 65, but a char above 255
				// loses its high bits.
				buffer = new byte[input.Length];
				for (int i = 0; i < input.Length; ++i) {
					buffer[i] = (byte)input[i];
					
					if (i != 0) multiBytes += ",";
					multiBytes += buffer[i];
				}
			}

			byte[] bytes = x.ComputeHash(buffer);
			StringBuilder strBuilder = new StringBuilder();
			for (int i = 0; i < bytes.Length; i++) {
				// Writes two lowercase hex digits per byte, giving a 32-character string.
				strBuilder.Append(bytes[i].ToString("x2"));
			}
			
			return strBuilder.ToString();
		}
	}
}
