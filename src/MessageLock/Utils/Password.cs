/*
 * Finds the password and sending settings for each correspondent, prompting the user when nothing
 * is stored, and gates the preferences behind their own password. Lookups read the in-memory
 * EmailPasswords table with DataTable filters on EmailAddress, and CheckEmailAddr decides whether
 * a row exists; new answers are written back by UpdateEncryptionPassword, which persists them only
 * when StoreInDatabase is set. GetEncryptionSettings is the entry point: it gets the password
 * first and reads method, extension inversion and message type only once that password is
 * non-empty. The preferences check caches success in static state until CloseWindow resets it.
 */
using System;
using System.Data;

using System.Windows.Forms;
using MessageLock.Forms;
using MessageLock.Classes.Utility;

using MessageLock.Utils;


namespace MessageLock.Utils {
	public class Password {
		static private readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Password));

		/// <summary>
		/// Static, so one grant covers every later caller in the process until CloseWindow clears
		/// it.
		/// </summary>
		static private bool hasAccessToPrefs = false;	//do not store the password as long as the user has to enter it
		/// <summary>
		/// When true, CloseWindow keeps the granted preferences access instead of revoking it.
		/// </summary>
		static private bool storePassword = false;

		static public bool StorePassword {
			set { storePassword = value; }
		}

		/// <summary>
		/// Escapes a value so it can be used inside a quoted DataTable filter expression
		/// </summary>
		static private string EscapeFilterValue(string value) {
			// Doubles single quotes so the value cannot end the quoted filter literal early; a'b
			// becomes a''b.
			return (null == value) ? value : value.Replace("'", "''");
		}

		/// <summary>
		/// Checks that an e-mail address exists in the database
		/// </summary>
		/// <param name="src">Email address to check</param>
		/// <returns>Email address as stored in the database, empty if it doesn't exist</returns>
		static public string CheckEmailAddr(string src) {
			// The address is normalised by DB.PrepareEmailAddress before lookup, and it is this
			// normalised form that is returned on a match.
			string destAddr = DB.PrepareEmailAddress(src);

			try {
				// Obtain the DataTable from the database
				DataTable dtEncryptPasswords = Const.preferences.EmailPasswords.EmailPasswords;
			
				// Build the SQL string for the search
				string filter = string.Format("{0}='{1}'", "EmailAddress", EscapeFilterValue(destAddr));

				// Exec query
				DataRow[] rows = dtEncryptPasswords.Select(filter);

				// Callers test the result by Length, so no match and any caught failure both come
				// back as an empty string.
				if(rows.Length == 0) { destAddr = "";}
			} catch ( Exception Ex ){
				Helpers.ShowException( Ex, false );
				destAddr = "";
			}

			return destAddr;
		}

		static public bool TryAccessToPreferences() {
			// Once unlocked, access stays granted without prompting until CloseWindow clears the
			// flag.
			if ( hasAccessToPrefs ) { return true; } //if user already entered the password, every next access is allowed

			// Without loaded preferences access is refused; with no preferences password set it is
			// granted without prompting and without setting the flag.
			if ( null == Const.preferences ) { return false; }
				// Obtain the general preference password
				string prefsPwd = Const.preferences.PrefsPassword;

			// If the retrieved preferences have no preferences password, return true;
			if (String.IsNullOrEmpty(prefsPwd)) { 
				return true;
			}

			// Loops until the typed text equals the stored password exactly (case-sensitive), the
			// user cancels the prompt, or the user declines to retry after a mismatch.
			while (true){
				// Prompt the user for their password to provide access to the preferences
				string enteredPwd = frmPrefsPassword.AskPassword();
				// A nil is returned in the case where the user clicks the cancel button.
				if (string.IsNullOrEmpty(enteredPwd)) {
					return false;
				} else if (enteredPwd != prefsPwd ) {
					DialogResult res = MessageBox.Show( "Invalid password", Resources.MSGBOX_TITLE, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
					// Only Retry reopens the prompt; Cancel, which is also the default button,
					// ends with access denied.
					if ( DialogResult.Retry != res ) { return false; }
				} else {
					break;
				}
			};

			hasAccessToPrefs = true;  //if user-input pwd matched, allow all next pwd accesses
			return true;
		}

        /// <summary>
        /// Revokes the cached preferences access unless StorePassword was set to true.
        /// </summary>
        static public void CloseWindow()
        {
            if (!storePassword)
                hasAccessToPrefs = false;
        }

		

		/// <summary>
		/// Retrieves the Encryption settings associated with an e-mail address or prompts
		/// the user to enter a password.
		/// </summary>
		/// <param name="emailRecipient">the e-mail address of the recipient</param>
		/// <param name="dbDir">Indicates the *DATABASE* direction (ie. if a recipient is
		/// in the list of passwords associated with an e-mail address, is the stored password
		/// the inbound or the outbound password?).</param>
		/// <param name="retry">If true, doesn't look for an associated password but prompts the user
		/// for a new one.  Used in case the user entered an invalid password the first time and we need
		/// to give him an other chance</param>
		/// <param name="uiDir">If different from dbDir, this indicates that the password needs to be 
		/// requested differently but doesn't affect the database</param>
		/// <returns>EncryptionSettings objects containing the password and encryption settings</returns>
		static public EncryptionSettings GetEncryptionSettings(string emailRecipient, EmailDirection dbDir, 
					bool multipleRecipients, bool retry, EmailDirection uiDir) 
		{
			// Normalised first so the address matches stored rows and is the form saved for new
			// entries.
			emailRecipient = DB.PrepareEmailAddress(emailRecipient);

			// An Unknown UI direction means the prompt follows the database direction.
			if (uiDir == EmailDirection.Unknown) { uiDir = dbDir; }

			EncryptionSettings es;
            if (multipleRecipients)
            {
                // For several recipients the group dialog supplies the whole result, no stored
                // per-address settings are consulted, and that result is returned as is.
                es = GetGroupPassword(dbDir, emailRecipient, retry);
            }
            else
            {
			es = new EncryptionSettings();

			es.Password = GetEncryptionPassword(dbDir, emailRecipient, retry, uiDir);

			if (null == es.Password) { return null; }	//User cancelled the password prompt
			if (String.IsNullOrEmpty(es.Password)) { return es; }	//invalid password

			// Reached only with a non-empty password; each lookup below falls back to a default,
			// and GetExtensionInversionFlag may itself prompt the user and save an entry when the
			// address has no row.
			es.Method = GetEncryptionMethod(emailRecipient);

			es.InvertExtension = GetExtensionInversionFlag(emailRecipient);

			es.MessageType = GetSendingMessageType(emailRecipient);
            }

			return es;
		}

		/// <summary>
		/// Picks the dialog by direction: outbound uses the group password form, any other
		/// direction the inbound form showing the sender address; each form is disposed once its
		/// answer is read.
		/// </summary>
		static public EncryptionSettings GetGroupPassword(EmailDirection dir, string emailRecipient, bool retry)
		{
			EncryptionSettings es = null;

			if ( EmailDirection.Outbound == dir )
			{
				using ( frmGropPasswordLight f = new frmGropPasswordLight() ) {
					es = f.GetPassword();
				}
			}
			else
			{
				using ( frmInboundPasswordLight f = new frmInboundPasswordLight( Resources.strGroupPasswordRequired, Resources.strGroupPasswordRequireDesc, 
                                                                    Resources.strMessageSender+emailRecipient ) ) {
					es = f.GetPassword();
				}
			}

			return es;
		}

		#region GetEncryptionPassword()
		
		/// <summary>
		/// Obtains the encryption password preconfigured in the database or request it from the user.
		/// </summary>
		/// <param name="dbDir">Indicates the direction of the encryption as far as the database is concerned
		/// (ie. if a recipient is in the list of passwords associated with an e-mail address, is the stored password
		/// the inbound or the outbound password?).</param>
		/// <param name="emailAddress">The recipient's e-mail address</param>
		/// <param name="retry">If we previously tried to encrypt with this password and failed, don't take
		/// it from the database but prompt the user for a new one.</param>
		/// <param name="uiDir">If different from dbDir, this indicates that the password needs to be 
		/// requested differently but doesn't affect the database</param>
		/// <returns>The encryption password.</returns>
		static public string GetEncryptionPassword(EmailDirection dbDir, string emailAddress, bool retry, EmailDirection uiDir) {
			// Stays null if no stored value is found and the outbound dialog returns nothing,
			// which callers read as a cancelled prompt.
			string encryptPwd = null;

			// Default encryption method is that of the general preferences
			EncryptionMethods encMethod = Const.preferences.DefaultEncryptionMethod;

			#region if(!retry)
			// With retry set the stored value is skipped, so the user is asked again even when a
			// password is on file.
			if(!retry) {
				try {
					DataTable dtEncryptPasswords = Const.preferences.EmailPasswords.EmailPasswords;

					string destAddress = emailAddress;
					#region if(destAddress.Length != 0)
					// An empty address skips the lookup and goes straight to the prompt.
					if(destAddress.Length != 0) {
						// Build the SQL string for the search
						string filter = string.Format("{0}='{1}'", "EmailAddress", EscapeFilterValue(destAddress));

						// Exec query
						DataRow [] dRows = dtEncryptPasswords.Select(filter);

						// Test if the search returned anything in which case retrieve the corresponding encryption settings
						if(dRows.Length > 0) {

							// Verify direction
							if(dbDir == EmailDirection.Inbound) {
								// Only the first matching row is read, from the column chosen by
								// dbDir, with surrounding spaces trimmed; a DBNull value becomes
								// an empty string and so falls through to the prompt.
								encryptPwd = dRows[0]["InboundPassword"].ToString().Trim();
							} else {
								encryptPwd = dRows[0]["OutboundPassword"].ToString().Trim();
							}
						}
		
						#region if(!String.IsNullOrEmpty(encryptPwd))
						if(!String.IsNullOrEmpty(encryptPwd)) { return encryptPwd; }
						#endregion
					}
					#endregion
				} catch ( Exception Ex ){
					// Lookup errors are reported and the method goes on to prompt the user.
					Helpers.ShowException( Ex, false );
				}
			}//end if retry
			#endregion

			// Display the encryption password dialog only if we did not find
			// an existing password or if the user is retrying because they got 
			// an invalid password.
			IPasswordProvider passwordProvider = null;
			EncryptionSettings es;

			// Outbound in the database: uiDir picks the form, so an Inbound uiDir shows the
			// inbound-style form with the outbound texts while the answer is still stored as the
			// outbound password.
			if(EmailDirection.Outbound == dbDir) {
				if(EmailDirection.Inbound == uiDir) {
					passwordProvider = new frmInboundPasswordLight(Resources.strOutboundPasswordRequired, Resources.OUTBOUND_DECRYPT_TEXT, Resources.strMessageSender+emailAddress);
				} else {
					passwordProvider = new frmOutboundPasswordLight(emailAddress);
				}

				// A null dialog result leaves encryptPwd null for the caller; a non-empty password
				// is saved together with the dialog's other settings as the outbound entry.
				es = passwordProvider.GetPassword();
				
				if(null != es) {
				encryptPwd = es.Password;

				// Add the new password to the database, if it isn't already there
				if ( !string.IsNullOrEmpty( encryptPwd ))	UpdateEncryptionPassword(es, EmailDirection.Outbound, emailAddress);
				}
				passwordProvider.Dispose();
				return encryptPwd;
			} else {
				string title, text, checkText = Resources.strMessageSender+emailAddress;
				// A retry shows the invalid-password title and explanation in place of the normal
				// request text.
				if ( retry ) { title = Resources.strInvalidPassword;  text = Resources.strInvalidPasswordExplain; }
				else { title = Resources.strInboundPassRequired; text = Resources.INBOUND_DECRYPT_TEXT; }
				using ( frmInboundPasswordLight inboundForm =
                        new frmInboundPasswordLight( title, text, checkText ) ) {
					// Prompt the user for their password and other encryption settings
					es = inboundForm.GetPassword();
					encryptPwd = es.Password;
				}
				// Only the password is carried into the saved settings; everything else comes from
				// a fresh EncryptionSettings, so the dialog's other choices are not stored.
				if(!String.IsNullOrEmpty(encryptPwd)) {
					es = new EncryptionSettings();
					es.Password = encryptPwd;
					UpdateEncryptionPassword(es, dbDir, emailAddress); 
				}
				return encryptPwd;
			}
		}
		
		#endregion
		
		#region GetEncryptionMethod()

		/// <summary>
		/// Using an e-mail address, this method checks if the e-mail address exists in the
		/// passwords/encryption settings list.  If it does, it retrieves the encryption method
		/// associated with the e-mail address.  If the e-mail address doesn't exist, it returns
		/// the default encryption setting.
		/// </summary>
		/// <param name="emailAddress">the recipient's e-mail address</param>
		/// <returns>An EncryptionMethods enumeration indicating the encryption method to use
		/// when encrypting outbound messages to the specified recipient.</returns>
		static public EncryptionMethods GetEncryptionMethod(string emailAddress) {
			// Scans every row itself instead of using CheckEmailAddr, comparing trimmed lower-case
			// addresses, so letter case and surrounding spaces do not prevent a match.
			try {
                System.Data.DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;
				try {
					foreach(DataRow dr in dt.Rows) {
						if(emailAddress.Trim().ToLower() == dr["EmailAddress"].ToString().Trim().ToLower()) {
							// An empty or unrecognised algorithm name makes Enum.Parse throw
							// ArgumentException, which ends the scan and falls back to the default
							// method; other errors are shown before the same fallback.
							return (EncryptionMethods)Enum.Parse(typeof(EncryptionMethods), dr["EncryptionAlgorithm"].ToString());
						}
					}
				} catch(ArgumentException) { }
				
				return Const.preferences.DefaultEncryptionMethod;
			} catch(Exception ex) {
				Helpers.ShowException(ex, true);
				return Const.preferences.DefaultEncryptionMethod;
			}
		}

		#endregion

		#region GetSendingMessageType
		/// <summary>
		/// Gives MSG when the address has no row, the stored value is empty, or anything throws,
		/// since every exception is swallowed here.
		/// </summary>
		static public MessageType GetSendingMessageType(string emailAddress) {
			try {
				DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;

				string destAddr = CheckEmailAddr(emailAddress);
				#region if(destAddr.Length != 0)
				if(destAddr.Length != 0) {
				// Build the SQL string for the search
					string filter = string.Format("{0}='{1}'", "EmailAddress", EscapeFilterValue(destAddr));

					// Exec query
					DataRow [] dRows = dt.Select(filter);

					// CheckEmailAddr has just confirmed a match, so at least one row is present.
					DataRow row = dRows[0];

					string messageType = row["MessageType"].ToString();

					if(String.IsNullOrEmpty(messageType)) { return MessageType.MSG; }
					else {
						// The stored text must name a MessageType member; otherwise Enum.Parse
						// throws and the MSG fallback applies.
						return (MessageType)Enum.Parse(typeof(MessageType), messageType);
					}
				}
				#endregion
			} catch(Exception) { }
			
			return MessageType.MSG;
		}
		#endregion
		#region GetExtensionInversionFlag
		/// <summary>
		/// Tries to retrieve the ExtensionInversion property of an EmailRecipient
		/// </summary>
		/// <param name="emailAddress">Email address of the EmailRecipient for which to retrieve
		/// ExtensionInversion</param>
		/// <returns>if ExtensionInversion == "True" returns true; false otherwise</returns>
		static public bool GetExtensionInversionFlag(string emailAddress) {
			try {
				DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;

				string destAddr = CheckEmailAddr(emailAddress);
				#region if(destAddr.Length != 0)
				// A stored value goes through bool.Parse, which accepts "True" or "False" in any
				// letter case; an empty value means false.
				if(destAddr.Length != 0) {
				// Build the SQL string for the search
					string filter = string.Format("{0}='{1}'", "EmailAddress", EscapeFilterValue(destAddr));

					// Exec query
					DataRow [] dRows = dt.Select(filter);

					DataRow row = dRows[0];

					string invert = row["InvertExtension"].ToString();

					if(String.IsNullOrEmpty(invert)) { return false; }
					else {
						return bool.Parse(invert);
					}
				}
				#endregion
				else {
					// No row for the address: the user is asked, and if remember comes back true the
					// choice is saved as a new outbound entry whose other values come from a fresh
					// EncryptionSettings.
					EncryptionSettings encSettings = new EncryptionSettings();
					bool invert = false, remember = false;

					frmAskInvert.AskInvert(ref invert, ref remember);
					encSettings.InvertExtension = invert;

					if(remember) UpdateEncryptionPassword(encSettings, EmailDirection.Outbound, emailAddress);

					return invert;
				}
			} catch(Exception ex) {
				// Parse or dialog failures are reported and treated as no inversion.
				Helpers.ShowException(ex, true);
				return false;
			}
		}
		#endregion

		#region UpdateEncryptionPassword()
		/// <summary>
		/// Using a password, an e-mail address and a direction, this function can update the
		/// RecipientEncryption table to either add a new entry or update the password associated
		/// with an e-mail address.
		/// </summary>
		/// <param name="es">the password and encryption settings to store</param>
		/// <param name="direction">the direction of the encryption</param>
		/// <param name="emailAddress">the e-mail address we encrypt</param>
		/// <returns>true if the settings were stored, false if an error occurred</returns>
		static public bool UpdateEncryptionPassword(EncryptionSettings es, EmailDirection direction, string emailAddress) {
			// Finds or creates the row in the in-memory DataTable, then persists only on request;
			// every edit lands in memory first.
			try {
				// Get the DataTable from the preferences
				DataTable dt = Const.preferences.EmailPasswords.EmailPasswords;

				// Check if the recipient email to use already exists - if it does, change it but
				// don't add anything besides the passwords
				string recipient = CheckEmailAddr(emailAddress);

				// Existing row: an inbound update touches only InboundPassword, while an outbound
				// update also replaces the algorithm, inversion flag and message type.
				if(recipient.Length != 0) {
					Log.Debug( string.Format("update pwd in db email:{0}, storeindb:{1}", 
						recipient, es.StoreInDatabase ));

					// Build the SQL string for the search
					string filter = string.Format("{0}='{1}'", "EmailAddress", EscapeFilterValue(recipient));

					// Exec query
					DataRow [] dRows = dt.Select(filter);

					#region if(direction == EmailDirection.Inbound)
					if(direction == EmailDirection.Inbound) {
						dRows[0]["InboundPassword"] = es.Password;
					} else {
						dRows[0]["OutboundPassword"] = es.Password;
						dRows[0]["EncryptionAlgorithm"] = es.Method.ToString();
						dRows[0]["InvertExtension"] = es.InvertExtension;
						dRows[0]["MessageType"] = es.MessageType.ToString();
					}
					#endregion
				} else {
					Log.Debug( string.Format("adding pwd in db email:{0}, storeindb:{1}", 
						recipient, es.StoreInDatabase ));

					// Add the new password information
					DataRow row = dt.NewRow();

					// The new row stores the address as passed in, because recipient is empty on
					// this branch.
					row["EmailAddress"] = emailAddress;

					#region if(direction == EmailDirection.Inbound)
					// An inbound entry takes the default algorithm from the preferences, and the
					// other direction's password column is left unset.
					if(direction == EmailDirection.Inbound) {
						row ["InboundPassword"] = es.Password;

						// Default encryption method (better not allow modifying from an inbound configuration?
						row ["EncryptionAlgorithm"] = Const.preferences.DefaultEncryptionMethod;
						row ["MessageType"] = es.MessageType.ToString();
						row ["InvertExtension"] = es.InvertExtension;
					}
					#endregion
					#region else
					else {
						row ["OutboundPassword"] = es.Password;
						row ["EncryptionAlgorithm"] = es.Method;
						row ["InvertExtension"] = es.InvertExtension;
						row ["MessageType"] = es.MessageType.ToString();
					}
					#endregion

					// Add the row to the table in the Preferences object
					dt.Rows.Add(row);
				}

				// Update the database with this information
				if(es.StoreInDatabase) {
					// Without StoreInDatabase the change stays in memory only, and the method
					// returns true either way.
					Const.preferences.UpdateEmailPasswords();
				}
				return true;
				} catch(Exception ex) {
				// Any failure, such as missing preferences, is reported and gives false, and
				// in-memory edits made before it remain.
				Helpers.ShowException(ex, true);
				return false;
			}
		}
		#endregion
	}
}
