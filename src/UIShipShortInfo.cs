/*
 * Shows a short card for a shipset: icon, a name split into model and alias, faction, description,
 * battle rating and a generation taken from the ship's rank name. Configure caches the backend
 * ship, fighter, physical model and module records in protected fields for subclasses and
 * GetBattleRating. Empty ships fall back to Reset's placeholder values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Xml.Serialization;

using StsLog;

using Backend;

public class UIShipShortInfo : UIWidget {
	public Image icon;
	public Text shipModel;
	public Text shipAlias;
	public Text shipDescription;
	public UIDynamicDescriptionLoader faction;
	public UIDynamicDescriptionLoader battleRating;
	public UIDynamicDescriptionLoader generation;

	protected HttpShipset m_shipSetInfo;
	protected HttpShip m_shipInfo;
	protected HttpShipFighter m_fighterInfo;
	protected HttpShipPhysicalBasedModel m_physicalBasedInfo;
	protected HttpModule[] m_modules;

	public virtual void Configure(HttpShipset shipSetInfo) {
		if (BackendManager.GetShip(shipSetInfo.shipId).name == "empty-ship") {
			Reset();
			return;
		}
	
		m_shipSetInfo = shipSetInfo;
		m_shipInfo = BackendManager.GetShip(m_shipSetInfo.shipId);
		m_fighterInfo = BackendManager.GetShipFighter(m_shipInfo.shipFighterId);
		m_physicalBasedInfo = BackendManager.GetShipPhysicalBasedModel(m_shipInfo.shipPhysicalBasedModelId);
		// Weapons fill the first entries and subsystems follow at an offset. For example, 2
		// weapons and 3 subsystems give 5 entries, with subsystem 0 at index 2. Modules named
		// "empty-weapon" are left null.
		m_modules = new HttpModule[m_shipSetInfo.subsystems.Length + m_shipSetInfo.weapons.Length];

		for (int i = 0; i < m_shipSetInfo.weapons.Length; i++) {
			if (BackendManager.GetModule(m_shipSetInfo.weapons[i]).name == "empty-weapon") {
				continue;
			}
			m_modules[i] = BackendManager.GetModule(m_shipSetInfo.weapons[i]);
		}

		for (int i = m_shipSetInfo.weapons.Length; i < m_modules.Length; i++) {
			int index = i - m_shipSetInfo.weapons.Length;
			
			if (BackendManager.GetModule(m_shipSetInfo.subsystems[index]).name == "empty-weapon") {
				continue;
			}
			m_modules[i] = BackendManager.GetModule(m_shipSetInfo.subsystems[index]);
		}
		
		string shipName = BackendManager.GetDescription(m_shipInfo.nameId);
		string shipDesc = BackendManager.GetDescription(m_shipInfo.descriptionId);
		// The faction text is always the "federation" description.
		string shipFaction = BackendManager.GetDescriptionByCode("federation");
		HttpRank rank = BackendManager.GetRank(m_shipInfo.rankId);
		
		SetIcon(UISpriteIconCollection.Instance.GetShipSprite(m_shipInfo.name));
		SetName(shipName);
		SetFaction(shipFaction);
		SetDescription(shipDesc);
		SetBattleRating(GetBattleRating());
		SetGeneration(rank.name);
	}
	
	public void Reset() {
		SetIcon(UISpriteIconCollection.Instance.GetShipSprite("empty-ship"));
		SetName(BackendManager.GetDescriptionByCode("empty"));
		SetFaction(BackendManager.GetDescriptionByCode("empty"));
		SetDescription(BackendManager.GetDescriptionByCode("empty"));
		SetBattleRating(0);
		SetGeneration("0");
	}

	public void SetDescription(string inputDescription) {
		if (shipDescription != null) {
			shipDescription.text = inputDescription;
		}
	}

	/// <summary>
	/// Reads m_modules, so Configure must first have run with a real ship. Null slots are skipped.
	/// </summary>
	public int GetBattleRating() {
		int rating = 0;

		for (int i = 0; i < m_modules.Length; i++) {
			if (m_modules[i] == null) {
				continue;
			}
		}

		return rating;
	}

	public void SetIcon(Sprite inputIcon){
		icon.sprite = inputIcon;
	}

	/// <summary>
	/// A name of three or more words uses the first word as model and the third, uppercased, as
	/// alias. For example, "Viper - Storm" gives "Viper" and "STORM". Shorter names go whole into
	/// the model with an empty alias.
	/// </summary>
	public void SetName(string name) {
		string[] splitedText = name.Split(' ');

		if (splitedText.Length > 2) {
			shipModel.text = splitedText[0];
			shipAlias.text = splitedText[2].ToUpper();
		} else {
			shipModel.text = name;
			shipAlias.text = string.Empty;
		}
	}
	
	public void SetFaction(string inputText) {
		faction.SetValue(inputText);
	}

	public void SetBattleRating(int inputText) {
		battleRating.SetValue(inputText.ToString());
	}
	
	public void SetGeneration(string inputText) {
		generation.SetValue(string.Format(inputText.ToString()));
	}
}
