/*
 * Plain data for a character's currency transactions from the backend, plus a wrapper holding an
 * array of them.
 */
using UnityEngine;

public class HttpTransactions : HttpBaseResponse
{
	public HttpTransaction[] transactions;

	public HttpTransactions()
	{

	}
}

public class HttpTransaction : HttpBaseResponse
{
	public double balance;

	public string product;
	public string productType;
	public double value;
	public string currencyId;
	public string characterId;
	public string date;


	public HttpTransaction()
	{

	}
}
