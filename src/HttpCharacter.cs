/*
 * Plain data types for a character record from the backend: the character itself, its battle
 * totals, and a bundle that groups them with its shipsets, battles and transactions.
 */
using UnityEngine;

public class HttpFullCharacter : HttpBaseResponse
{
	public HttpCharacter character;
	public HttpBattleStatistic battlestatistic;
	/// <summary>
	/// These arrays start empty rather than null before any data is filled in.
	/// </summary>
	public HttpShipset[] shipsets = new HttpShipset[0];
	public HttpBattle[] battles = new HttpBattle[0];
	public HttpTransaction[] transactions = new HttpTransaction[0];

	public HttpFullCharacter()
	{

	}
}

public class HttpCharacter : HttpBaseResponse
{
	public double sellTax;
	public int shipSlotMaxCount;
	public double crystallit;
	public double credits;
	public double exp;
	public string currentShipSetId;
	public string name;
	public string userId;
	public string premiumDate;

	public bool premium;

	public HttpCharacter()
	{

	}

	/// <summary>
	/// Copies the matching fields from UserInfo. shipSlotMaxCount is not among them and stays 0.
	/// </summary>
	public HttpCharacter(UserInfo user)
	{
		sellTax = user.sellTax;
		crystallit = user.crystallit;
		credits = user.credits;
		exp = user.exp;
		currentShipSetId = user.currentShipSetId;
		name = user.name;
		userId = user.userId;
		premiumDate = user.premiumDate;
		premium = user.premium;
	}
}

public class HttpBattleStatistic : HttpBaseResponse
{
	public int deaths;
	public int kills;
	public int loses;
	public int wins;
	public int battles;
	public string characterId;

	public HttpBattleStatistic()
	{

	}
}
