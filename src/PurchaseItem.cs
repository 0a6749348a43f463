/// <summary>
/// One product of the purchase items table: store id, game name, shown price and whether it can
/// be bought again.
/// </summary>
public class PurchaseItem {
	public string id;
	public string name;
	public string formattedPrice;
	public bool consumable;
}
