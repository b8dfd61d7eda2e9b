/*
 * Plain data for one friend entry (display name, id and player flag), plus static image and score
 * tables shared by every instance.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityHelpers;

public class CombinedFriendClass
{
	static public Dictionary<string, Texture2D> facebookFriendsImages = new Dictionary<string, Texture2D>();
	static public Dictionary<string, int> facebookFriendsScores = new Dictionary<string, int>();
	static private List<string> fbImageQueue = new List<string>();
	static private string currentFBImageID = null;
	static private int fbImageRequests = 0;

	public string name = default(string);
	public string facebookID = default(string);
	public bool isPlayer = false;

	private bool fbImageDownloaded = false;

	private Dictionary<string, object> fbFriend = null;

	public Texture2D image;

	/// <summary>
	/// Reads first_name from the friend dictionary, or returns empty when that dictionary is null
	/// or lacks the key.
	/// </summary>
	public string FBName
	{
		get
		{	
			if (fbFriend != null && fbFriend.ContainsKey("first_name"))
			{
				return fbFriend["first_name"].ToString();
			}
			else
			{
				return string.Empty;
			}
		}
	}

	public CombinedFriendClass(string facebookId)
	{
		facebookID = facebookId;
	}

	/// <summary>
	/// Only fbId, name and isPlayer are stored; id, gcId, score and rank are accepted but not kept.
	/// </summary>
	public CombinedFriendClass(string id, string fbId, string gcId, string name, int score = 0, int rank = 0, bool isPlayer = false)
	{
		facebookID = fbId;
		this.name = name;
		this.isPlayer = isPlayer;
	}
}
