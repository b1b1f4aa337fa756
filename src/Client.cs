using System;
using System.IO;
using UnityEngine;

using common;
using common.model;

/// <summary>
/// Single shared access point to the profile, staff and device picture storage; build it only
/// through getInstance, since the constructor is private.
/// </summary>
public class Client
{
		public const bool GameCircle = false;

		public const string version = "52";
		public const string OBBversion = "0";

		public static bool debug = false;
		public const bool forceOnline = false;
		public const bool forceConsole = false;



		private static bool buyGoods = false;

		public string pushToken = string.Empty;

		public static bool hasPro = true;

		private string filePath = null;

		private static Client instance = null;

		/**
		 * Constructor
		 */
		private Client ()
		{

				// Every picture read or write goes under this folder, joined with "/" and the file
				// name.
				this.filePath = Application.persistentDataPath;


				if (Client.debug) {
						if (!Directory.Exists (this.filePath))
								Directory.CreateDirectory (this.filePath);
				}

				if (Client.debug) {



						Debug.Log ("dataPath:" + this.filePath);
				}

		}

		/// <summary>
		/// Lazily creates the one instance on first call; there is no locking, so first use is
		/// expected from a single thread.
		/// </summary>
		public static Client getInstance ()
		{
				if (Client.instance == null) {
						Client.instance = new Client ();
				}

				return Client.instance;
		}

		/***************************************************************************
     * Saved User  
     ***************************************************************************/
		//Gets the User object from the HD
		public common.model.MUser getSavedUser ()
		{
				return common.model.MUser.getInstance ();
		}

		//Saves the User object in the HD
		public bool saveCurrentUser ()
		{
				common.model.MUser.getInstance ().saveData ();
				return true;
		}

		/***************************************************************************
     * Saved Talent Scout
     ***************************************************************************/
		//Gets the Talent Scout from the HD
		public common.model.MTalentScout getSavedTalentScout ()
		{
				return common.model.MTalentScout.getInstance ();
		}

		//Saves the Talent Scout object in the HD
		public bool saveCurrentTalentScout ()
		{
				common.model.MTalentScout.getInstance ().saveData ();
				return true;
		}

		/***************************************************************************
     * Saved Chief mechanic
     ***************************************************************************/
		//Gets the ChiefMechanic from the HD
		public common.model.ChiefMechanic getSavedChiefMechanic ()
		{
				return common.model.ChiefMechanic.getInstance ();
		}

		/// <summary>
		/// Unlike the other save methods, this one writes nothing and always returns true.
		/// </summary>
		public bool saveCurrentChiefMechanic ()
		{
				return true;
		}

		/***************************************************************************
     * Saved Master Builder
     ***************************************************************************/
		//Gets the MasterBuilder object from the HD
		public common.model.MasterBuilder getSavedMasterBuilder ()
		{
				return common.model.MasterBuilder.getInstance ();
		}

		//Saves the MasterBuilder object in the HD
		public bool saveMasterBuilder ()
		{
				common.model.MasterBuilder.getInstance ().saveData ();
				return true;
		}

		/***************************************************************************
     * Photos & pictures
     ***************************************************************************/
		//Saves the given Texture2D with the given name in the HD, returns whether the picture has been stored
		public bool saveTexture2DToFile (Texture2D texture, string fileName)
		{
				bool r = true;
				// The encoding happens outside the try, so a null texture throws to the caller
				// instead of returning false.
				byte[] bytes = texture.EncodeToPNG ();

				try {
						// Write the returned byte array to a file in the application storage directory.
						File.WriteAllBytes (this.filePath + "/" + fileName, bytes);
				} catch (Exception ex) {
						if (Client.debug)
								Debug.LogError ("Error while saving data: " + ex);
						// Only write failures report false; the error is logged only when debug is
						// on.
						r = false;
				}

				return r;
		}

		//returns a UITexture with image loaded
		public UITexture setUITextureFromFile (UITexture uiTexture, string fileName, int width, int height)
		{

				// A missing file leaves the given UITexture unchanged and returns it as is.
				if (File.Exists (this.filePath + "/" + fileName)) {
			
						byte[] readBinary = File.ReadAllBytes (this.filePath + "/" + fileName);
						// The width and height are only initial values; LoadImage resizes the
						// texture to the stored image.
						Texture2D texture = new Texture2D (width, height);
						texture.LoadImage (readBinary);
						uiTexture.mainTexture = texture;
			
				}
				return uiTexture;
		}

		/***************************************************************************
     * Clears the saved data related to this user 
     ***************************************************************************/
		public bool deleteLocalData ()
		{
				//Session
				PlayerPrefs.DeleteAll ();
				// PlayerPrefs.DeleteAll clears every saved preference, not just this user's, and
				// picture files stay on the device.
				return true;
		}

		
		/// <summary>
		/// Returns the shared instance so calls can be chained after setting the flag.
		/// </summary>
		public static Client setBuy (bool buy)
		{
				buyGoods = buy;
				return Client.getInstance ();
		}

		public static bool canBuy ()
		{
				return buyGoods;
		}
}
