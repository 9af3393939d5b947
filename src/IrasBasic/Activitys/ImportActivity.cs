/*
 * Lets the user pick projects to write out as a password-encrypted XML file, or open such a file
 * and pick which of its projects to add to the local store. OnCreate chooses the mode. An "Export"
 * extra of "2" lists the stored project settings and wires OK to Ok_Click. A view intent reads the
 * file, asks for the password, decrypts and deserializes, and only then wires OK to Export_Click.
 * Both directions share GetHash, Encrypt and Decrypt, so the key derivation and the 16-byte
 * initialization vector must be built the same way on both sides for an exported file to open
 * again.
 */
using ZenteRen;
namespace IrasBasic.Activitys
{
	using Android.App;
	using Android.Content;
	using Android.Database;
	using Android.OS;
	using Android.Provider;
	using Android.Widget;
	using IrasBasic.Utility;
	using A;
	using System;
	using System.Collections.Generic;
	using Android.Net;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// These filters let the activity receive view or edit intents for content or file URIs whose
	/// path ends in .xml, or any text/xml data; only ActionView actually reaches the import path in
	/// OnCreate.
	/// </summary>
	[Activity(Label = "IRAS basic Project Import/Export", Icon = "@drawable/ic_launcher")]
	[IntentFilter(new[] { Intent.ActionView, Intent.ActionEdit },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataHost = "*", DataScheme = "content", DataPathPattern = ".*\\.xml")]
	[IntentFilter(new[] { Intent.ActionView, Intent.ActionEdit },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataHost = "*", DataScheme = "file", DataPathPattern = ".*\\.xml")]
	[IntentFilter(new[] { Intent.ActionView, Intent.ActionEdit },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataMimeType = "text/xml")]
	public class ImportActivity : Activity
	{
		ListView listView;
		// Holds the settings shown in the list: the stored ones in export mode, the decrypted ones
		// in import mode; Export_Click reads it by the same index as the adapter's CheckedStates.
		List<IrasProjectUserSettings> projects;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Set our view from the import layout resource
			SetContentView(Resource.Layout.Import);


			TextView textView1 = FindViewById<TextView>(Resource.Id.textViewImport_lables1);
			TextView textView2 = FindViewById<TextView>(Resource.Id.textViewImport_lables2);
			TextView textView3 = FindViewById<TextView>(Resource.Id.textViewImport_lables3);
			TextView textView4 = FindViewById<TextView>(Resource.Id.textViewImport_lables4);
			TextView textView5 = FindViewById<TextView>(Resource.Id.textViewImport_lables5);
			TextView textView6 = FindViewById<TextView>(Resource.Id.textViewImport_lables6);
			Button btnOk = FindViewById<Button>(Resource.Id.btnImport_lablesOk);
			Button btnCancel = FindViewById<Button>(Resource.Id.btnImport_lablesCancel);
			listView = FindViewById<ListView>(Resource.Id.list_projects);
			textView1.SetTextSizeDirect(LargeText.TextSize);
			textView1.Text = Txt.Get(Text.ImportProjectListDescriptionTextLabel1);
			textView2.SetTextSizeDirect(LargeText.TextSize);
			textView2.Text = Txt.Get(Text.ImportProjectListDescriptionTextLabel2);
			textView3.SetTextSizeDirect(LargeText.TextSize);
			textView3.Text = Txt.Get(Text.ProjectImportTextLabel1);
			textView4.SetTextSizeDirect(LargeText.TextSize);
			textView4.Text = Txt.Get(Text.ProjectImportTextLabel2);
			textView5.SetTextSizeDirect(LargeText.TextSize);
			textView5.Text = Txt.Get(Text.ProjectImportTextLabel3);
			textView6.SetTextSizeDirect(LargeText.TextSize);
			textView6.Text = Txt.Get(Text.ProjectImportTextLabel4);
			btnCancel.Text = Txt.Get(Text.BtnCancelText);
			btnOk.Text = Txt.Get(Text.BtnOkText);


			// A missing extra becomes empty, so the comparison below fails and control falls
			// through to the action check; any value other than "2" is treated the same way.
			var dataString = Intent.GetStringExtra("Export");
			if (dataString == null)
				dataString = string.Empty;

			if (dataString == "2")//chek if existing projects
			{
				//projectsAdapter
				{
					if (listView.Adapter == null)
					{
						projects = ProjectStore.Instance.GetUserSettings();

						// The true flag is passed only in export mode; the import list gets false.
						listView.Adapter = new ProjectSelectionAdapter(this, projects, true);
					}
				}
		
				btnOk.Click += Ok_Click;
				btnCancel.Click += Cancel_Click;
				return;
			}



			// If the activity is neither in export mode nor opened with ActionView (for example
			// ActionEdit, which the filters also accept), only the labels are set and neither
			// button is wired.
			if (Intent.Action == Intent.ActionView)
			{
				try
				{
					byte[] projectsEncripted = new byte[0];
					Stream istream = null;

					// For file URIs only the buffer is sized here; it is filled by the Read call
					// after the serializer is created. Content URIs are read byte by byte until
					// ReadByte returns -1, so that later Read adds nothing. Any other scheme
					// leaves istream null, the Read throws, and the outer catch shows the import
					// error dialog.
					if (Intent.Scheme == "file")
					{
						istream = new StreamReader(Intent.Data.EncodedPath).BaseStream;
						projectsEncripted = new byte[istream.Length];
					}
					else if (Intent.Scheme == "content")
					{
						istream = ContentResolver.OpenInputStream(Intent.Data);

						int data;
						var list = new List<byte>();
						do
						{
							data = istream.ReadByte();
							if (data >= 0)
								list.Add((byte)data);
						}
						while (data >= 0);
						projectsEncripted = list.ToArray();
					}

					// Cancel is wired before decryption, while OK stays unwired until a password
					// succeeds.
					btnCancel.Click += Cancel_Click;

					var serializer = new XmlSerializer(typeof(List<IrasProjectUserSettings>));

					istream.Read(projectsEncripted, 0, projectsEncripted.Length);
					var passwHash = new byte[16];

					var xmlInput = Encoding.Default.GetString(projectsEncripted);

					//XML

					var xmlDocument = new XmlDocument();
					// With a null resolver, LoadXml does not fetch external entities or DTDs the
					// file names.
					xmlDocument.XmlResolver = null;
					xmlDocument.LoadXml(xmlInput);
					// Index 1 skips the first child node; in files written by Ok_Click, the
					// element after the header text is Projects, whose d attribute carries the
					// Base64 ciphertext.
					var root = xmlDocument.ChildNodes[1];

					var passwHashString = root.Attributes["d"].Value;
					var passwHashOrigin = Convert.FromBase64String(passwHashString);

					var builder = new AlertDialog.Builder(this);
					var alert = builder
						.SetTitle(Txt.Get(Text.ProjectImportPasswordTitle))
						.SetMessage(Txt.Get(Text.ProjectImportPasswordMessage))
						;
					var passget = new EditText(this);

					alert.SetView(passget);
					passget.Text = "";
					alert.SetPositiveButton(Txt.Get(Text.BtnOkText),
						(s, e) =>
						{
							try
							{
								var stringPass = passget.Text;

								// GetHash returns 20 SHA-1 bytes, and Min(16, 20) copies the first
								// 16 into passwHash, giving a 128-bit AES key; each attempt
								// overwrites all 16 bytes, so retries don't mix passwords.
								var defaultPasswordBytes = GetHash(stringPass);
								Buffer.BlockCopy(defaultPasswordBytes, 0, passwHash, 0, Math.Min(passwHash.Length, defaultPasswordBytes.Length));

								// A wrong password usually fails the PKCS7 padding check in
								// Decrypt or yields text the serializer rejects; either exception
								// reaches the catch below, which reports an incorrect password and
								// leaves OK unwired.
								byte[] decrypted = Decrypt(passwHashOrigin, passwHash, new byte[16]);
								// Before deserialization, the first three characters of the
								// decrypted text are replaced by the two characters "<?".
								var xmlDecripted = GetString(decrypted).Remove(0,3).Insert(0, "<?");

								TextReader reader = new StringReader(xmlDecripted);
								try
								{
									projects = (List<IrasProjectUserSettings>)serializer.Deserialize(reader);
								}
								finally
								{
									if (reader != null)
										reader.Dispose();
								}

								// OK is wired only here, after projects holds the decrypted list,
								// so Export_Click never runs before that field is set.
								btnOk.Click += Export_Click;
								if (listView.Adapter == null)
								{
									var sets = ProjectStore.Instance.GetUserSettings();
									listView.Adapter = new ProjectSelectionAdapter(this, projects, false);
								}
							}
							catch (Exception ex)
							{
								var builder2 = new AlertDialog.Builder(this);
								builder2
									.SetTitle(Txt.Get(Text.ProjectImportPasswordIncorrectTitle))
									.SetMessage(Txt.Get(Text.ProjectImportPasswordIncorrectMessage))
									.SetPositiveButton(Txt.Get(Text.OkBtn), (s2, e2) => { })
									.Show();
								Console.WriteLine(ex.Message);
							}
						})
						.SetNegativeButton(Txt.Get(Text.BtnCancelText), (s, e) => { })
						.Show();
				}

				catch (Exception e)
				{
					var builder = new AlertDialog.Builder(this);
					builder
						.SetTitle(Txt.Get(Text.ProjectImportErrorTitle))
						.SetMessage(Txt.Get(Text.ProjectImportErrorMessage))
						.SetPositiveButton(Txt.Get(Text.ProjectImportErrorOkButton), (s, e2) => { })
						.Show();
					Console.WriteLine(e.Message);
				}
			}
		}

		void Cancel_Click(object sender, EventArgs e)
		{
			Finish();
		}
		// Adds each checked decrypted project to the store as a new IrasProject, then saves
		// settings once and closes; index i relies on CheckedStates following the order of
		// projects.
		void Export_Click(object sender, EventArgs e)
		{
			for (var i = 0; i < projects.Count; i++)
			{
				if ((listView.Adapter as ProjectSelectionAdapter).CheckedStates[i])
				{
					ProjectStore.Instance.AddProject(new IrasProject(projects[i]));
				}
			}
			ProjectStore.Instance.SaveSettings();
			Finish();
		}

		// Runs two nested dialogs. The first edits a file-name fragment, prefilled with a default
		// text plus today's short date, and the second asks for the password. The file is written
		// only from the second dialog's OK.
		void Ok_Click(object sender, EventArgs e)
		{
			var serializer = new XmlSerializer(typeof(List<IrasProjectUserSettings>));
			try
			{
				var builder = new AlertDialog.Builder(this);
				var alert = builder
					.SetTitle(Txt.Get(Text.ProjectExportTitle))
					.SetMessage(Txt.Get(Text.ProjectExportMessage))
					;
				var passget = new EditText(this);

				alert.SetView(passget);
				passget.Text = Txt.Get(Text.ProjectExportPasswordDefault) + DateTime.Now.ToShortDateString();
				alert
					.SetPositiveButton(Txt.Get(Text.ProjectExportPasswordYestButton),
					(s, e2) =>
					{
						var passwordBuilder = new AlertDialog.Builder(this);
						var passwordAlert = passwordBuilder
							.SetTitle(Txt.Get(Text.ProjectExportPasswordTitle))
							.SetMessage(Txt.Get(Text.ProjectExportPasswordMessage))
							;
						var passwordInput = new EditText(this);

						passwordAlert.SetView(passwordInput);
						passwordInput.Text = string.Empty;
						passwordAlert
							.SetPositiveButton(Txt.Get(Text.BtnOkText),
							(s2, e3) =>
							{
								try
								{
									// Slashes in the fragment would be read as directories, so
									// they become dashes; a fragment "x/y" gives
									// Downloads/iras_projects_exported_x-y.xml.
									var time = passget.Text.Replace('/', '-');
									var path2 = Android.OS.Environment.GetExternalStoragePublicDirectory(
										Android.OS.Environment.DirectoryDownloads).AbsolutePath + "/iras_projects_exported_" + time + ".xml";
									var sw = new StringWriter();
									// Only the checked settings are serialized, and as the same
									// list type the import path deserializes.
									serializer.Serialize(sw, (listView.Adapter as ProjectSelectionAdapter).CheckedSettings);

									// The variable iv receives the first 16 bytes of the
									// password's SHA-1 hash and is passed to Encrypt as the key;
									// the new 16-byte array is the initialization vector, built
									// the same way as in the import path.
									var iv = new byte[16];
									var passwBytes = GetHash(passwordInput.Text);
									Buffer.BlockCopy(passwBytes, 0, iv, 0, Math.Min(iv.Length, passwBytes.Length));

									var projectsEnrypted = Encrypt(GetBytes(sw.ToString()), iv, new byte[16]);
									var projectsEncriptedBase64String = System.Convert.ToBase64String(projectsEnrypted);

									// The output is the header text followed by a Projects element
									// with the ciphertext in its d attribute and an empty d child;
									// import reads only the attribute.
									string xtxt = Txt.Get(Text.ProjectExportXmlHeader);
									xtxt += "<Projects d=\"" + projectsEncriptedBase64String +
									"\" >" +
									"<d>" + "</d>" + "</Projects>";
									System.IO.File.WriteAllText(path2, xtxt);

									var sendIntent = new Intent();
									sendIntent.SetAction(Intent.ActionSend);
									var uri = Android.Net.Uri.Parse("file://" + path2);
									sendIntent.PutExtra(Intent.ExtraStream, uri);
									sendIntent.SetType("text/plain");

									StartActivity(Intent.CreateChooser(sendIntent, Txt.Get(Text.ProjectExportSnedDialogTitle)));
								}
								catch (Exception ex)
								{
									// Failures while writing or sharing are only logged; the user
									// sees no dialog.
									Console.WriteLine(ex.ToString());
								}
							})
							.SetNegativeButton(Txt.Get(Text.BtnCancelText), (s2, e3) => { })
							.Show();
					})
					.SetNegativeButton(Txt.Get(Text.ProjectExportPasswordNoButton),
					(s, e2) => { })
					.Show();
			}

			catch (Exception e4)
			{
				Console.WriteLine(e4.ToString());
			}
		}

		// Uses AES in CBC mode with PKCS7 padding, so the output is the input rounded up to the
		// next multiple of 16, adding a full block when it already is one: 100 bytes yield 112, 32
		// bytes yield 48. The key must be 16, 24 or 32 bytes.
		public static byte[] Encrypt(byte[] input, byte[] key, byte[] initializationVector)
		{
			using (MemoryStream msEncrypt = new MemoryStream())
			{
				using (Aes aesAlg = Aes.Create())
				{
					aesAlg.Key = key;
					aesAlg.IV = initializationVector;
					aesAlg.BlockSize = 128;
					aesAlg.Mode = CipherMode.CBC;
					aesAlg.Padding = PaddingMode.PKCS7;

					//Create an encryptor to perform the stream transform.
					using (CryptoStream cryptoStream = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(key, initializationVector), CryptoStreamMode.Write))
					{
						cryptoStream.Write(input, 0, input.Length);
						// Close flushes the final padded block into the memory stream; calling
						// ToArray before it would miss that block.
						cryptoStream.Close();
						return msEncrypt.ToArray();
					}
				}
			}
		}

		// Mirrors Encrypt, writing ciphertext through a decrypting CryptoStream; Close checks and
		// strips the PKCS7 padding and throws on a mismatch.
		public static byte[] Decrypt(byte[] input, byte[] key, byte[] initializationVector)
		{
			using (MemoryStream msDecrypt = new MemoryStream())
			{
				using (Aes aesAlg = Aes.Create())
				{
					aesAlg.Key = key;
					aesAlg.IV = initializationVector;
					aesAlg.BlockSize = 128;
					aesAlg.Mode = CipherMode.CBC;
					aesAlg.Padding = PaddingMode.PKCS7;

					// Create a decryptor to perform the stream transform.
					using (CryptoStream cryptoStream = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(key, initializationVector), CryptoStreamMode.Write))
					{
						cryptoStream.Write(input, 0, input.Length);
						cryptoStream.Close();
						return msDecrypt.ToArray();
					}
				}
			}
		}

		// Both conversions use UTF-8, so text encrypted on export decodes to the same characters
		// on import.
		private byte[] GetBytes(string str)
		{
			return Encoding.UTF8.GetBytes(str);
		}

		private string GetString(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		// Null and empty input both hash the empty string, so an empty password still yields 20
		// bytes for the key instead of throwing.
		internal static byte[] GetHash(string inputString)
		{
			var str = inputString;
			if (string.IsNullOrEmpty(inputString))
				str = string.Empty;
			using (var sha1Hash = new SHA1Managed())
			{
				var bytes = Encoding.UTF8.GetBytes(str);
				return sha1Hash.ComputeHash(bytes);
			}
		}
	}
}
