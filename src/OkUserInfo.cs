/// <summary>
/// Serializable plain record of one user's fields: strings plus an integer age.
/// </summary>
[System.Serializable]
public class OkUserInfo
{
	public string uid;
	public string first_name;
	public string last_name;
	public string pic_5;
	public string sex;
	public int age;
}
