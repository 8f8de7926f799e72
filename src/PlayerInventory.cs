/// <summary>
/// Reports index 0 of a property type as owned, and any other index only when it is that type's
/// active index.
/// </summary>
public class PlayerInventory {
	public static readonly PlayerInventory instance = new PlayerInventory();

	public bool isOwned(BoccePropertyType type, int index) {
		return index == 0 || GGPlayerSettings.instance.BoccePropertyForType(type).activeIndex == index;
	}
}
