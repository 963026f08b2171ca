// The account service's answers, as JsonUtility fills them.
[System.Serializable]
public class ROOTJSON
{
	public int responseCode;
	public string token_type;
	public string accessToken;
	public User user;
	public string facebook_id;
}

[System.Serializable]
public class User
{
	public int id;
	public int coins;
	public int gems;
}

[System.Serializable]
public class Gems
{
	public string responseMessage;
}
