/*
 * Resolves placeholder tokens in semicolon-separated strings against scene objects. A token
 * containing "URL#" is parsed as an integer ID and matched by scanning objects tagged
 * "RENDABEXModel" for an asset component. One method returns the first matched asset's name, and
 * the other swaps each token for its asset's URL.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Placeholder
{
	public static class RENDABEXPlaceholderHelper
	{
		public static event AssetUpdate AssetInfoUpdate;

		public static void UpdateAssetInfo()
		{
			AssetInfoUpdate?.Invoke();
		}

		public static IAssetToBaseType getPlaceholderAssets(int placeholderID)
		{
			foreach (GameObject placeholderGO in GameObject.FindGameObjectsWithTag("RENDABEXModel"))
			{
				IAssetToBaseType asset = placeholderGO.GetComponent<IAssetToBaseType>();
				if (asset != null)
				{
					// An asset matches when its ID minus 22000 equals the requested ID, so AssetID
					// 22005 answers placeholderID 5. The first match found wins, and null means
					// none.
					if (asset.AssetID > 22000)
					{
						if(asset.AssetID - 22000 == placeholderID)
						{ 
							return asset;
						}
					}
				}
			}
			return null;
		}

		public static bool TryGetPlaceholderName(string Placeholder, out string Name)
		{
			// If no token resolves, Name keeps the whole input string.
			Name = Placeholder;
			string[] splitPlaceholders = Placeholder.Split(';');
			foreach (string splitPlaceholder in splitPlaceholders)
			{
				if (splitPlaceholder.Contains("URL#"))
				{
					//Get Desired PlaceholderID
					int placeholderID;
					if(int.TryParse(splitPlaceholder.Replace("URL#","").Trim(), out placeholderID))
					{
						//Get Placeholder Asset
						IAssetToBaseType asset = getPlaceholderAssets(placeholderID);
						if (asset != null)
						{
							Name = asset.AssetName;
							return true;
						}
					}
				}
			}
			return false;
		}

		//Placeholders are appended to the URL with a semicolon as a seperator. The Placeholders always begin with the "URL#"
		public static string getURLorPlaceholderURL(string URLorPlaceholderName)
		{
			string[] strArr = URLorPlaceholderName.Split(';');
			string ReturnURL = "";

			foreach (string str in strArr)
			{
				if (str.Contains("URL#"))
				{
					//Get Placeholder-ID from url
					int placeholderID;
					if (int.TryParse(str.Replace("URL#", "").Trim(), out placeholderID))
					{
						//Get Placeholder Asset
						IAssetToBaseType asset = getPlaceholderAssets(placeholderID);
						if (asset != null)
						{
							ReturnURL += asset.AssetURL.Trim();
						}
					}
				}
				else
				{
					ReturnURL += str;
				}
				// An unresolved token still leaves an empty segment, so "a;URL#9" with no asset 9
				// gives "a;".
				ReturnURL += ";";
			}
			// Split always yields at least one piece, so a trailing semicolon is always present
			// here and is stripped.
			if (ReturnURL[ReturnURL.Length - 1] == ';')
				ReturnURL = ReturnURL.Remove(ReturnURL.Length - 1);

			return ReturnURL;
		}
	}
}
