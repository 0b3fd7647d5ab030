/*
 * Plain data for battle results from the backend: one battle's outcome and rewards, plus a wrapper
 * holding an array of them.
 */
using UnityEngine;

public class HttpBattles : HttpBaseResponse
{
	public HttpBattle[] battles;

	public HttpBattles()
	{

	}

	public HttpBattles(HttpBattle[] inputBattles)
	{
		battles = inputBattles;
	}
}

public class HttpBattle : HttpBaseResponse
{
	public bool bonus;
	public bool win;
	public int credits;
	public int exp;
	public int deaths;
	public int kills;
	public string characterId;
	public string date;

	public HttpBattle()
	{

	}
}
