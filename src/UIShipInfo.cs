/// <summary>
/// Shows a ship's own stats on the shipset gauges: the ship as a set with every slot empty, so its
/// damage reads 0.
/// </summary>
public class UIShipInfo : UIShipsetInfo {
	public void ShowShip(HttpShip ship) {
		ShowShipset(new HttpShipset(ship));
	}

	public void Compare(HttpShip ship) {
		Compare(new HttpShipset(ship));
	}
}
