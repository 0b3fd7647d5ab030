/*
 * Holds the user's profile, currencies, ship sets, battles and transactions, with linear lookups
 * by id. Transaction and battle lookups throw when the id is absent, while GetShipSet returns
 * null. The setters replace the first entry with a matching id and do nothing when none matches.
 * AddShipset passes the work to BackendManager and shows any error as a notification.
 */
using System;




public class UserInfo{
	public string userId;
	public string name;
	public string currentShipSetId;
	public HttpShipset[] shipSets;
	public int credits;
	public int crystallit;
	public int exp;
	public float sellTax;
	public string premiumDate;
	public bool premium;
	public HttpBattleStatistic battleStatistic;
	public HttpBattle[] battles;
	public HttpTransaction[] transactions;

	/// <summary>
	/// A null transactions array throws before any comparison.
	/// </summary>
	public HttpTransaction GetTransaction(string transactionid)
	{
		// if supplied transactionid is not exist - error
		foreach (HttpTransaction transaction in this.transactions)
			if (transactionid == transaction._id)
				return transaction;

		throw new Exception (string.Format("Transaction {0} does not exist", transactionid));
	}

	public HttpBattle GetBattle(string battleId)
	{
		foreach (HttpBattle battle in this.battles)
			if (battleId == battle._id)
				return battle;

		throw new Exception (string.Format("Battle {0} does not exist", battleId));
	}

	public void AddShipset(System.Action<HttpShipset> callback)
	{	
		// The callback runs only on success; on failure only the notification is shown.
		BackendManager.AddShipset((ex) => {
			UINotification.Instance.ShowNotification(ex.Message);
		}, (inputShipset) => {
			callback(inputShipset);
		});
	}

	public HttpShipset GetShipSet(string shipSetId)
	{
		foreach (HttpShipset shipSet in this.shipSets)
			if (shipSet._id == shipSetId)
				return shipSet;

		return null;
	}

	/// <summary>
	/// Matching is done on the stored entry's id, so the replacement may carry a different id.
	/// </summary>
	public void SetShipset(string shipsetId, HttpShipset shipset)
	{
		for (int i = 0; i < this.shipSets.Length; i++)
		{
			if (this.shipSets [i]._id == shipsetId)
			{
				this.shipSets [i] = shipset;
				break;
			}
		}
	}

	public void SetBattle(HttpBattle battle)
	{
		for (int i = 0; i < this.battles.Length; i++)
		{
			if (this.battles [i]._id == battle._id)
			{
				this.battles [i] = battle;
				break;
			}
		}
	}

    /// <summary>
    /// Chooses by the active flag, not by currentShipSetId, and the first active set wins.
    /// </summary>
    public HttpShipset GetCurrentShipSet()
    {
        foreach (HttpShipset shipSet in this.shipSets)
            if (shipSet.active==true)
                return shipSet;
        return null;
	}
}
