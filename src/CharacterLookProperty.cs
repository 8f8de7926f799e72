/*
 * Serializable look choice holding the selected index for one property.
 */
namespace ProtoModels {
	[System.Serializable]
	public class CharacterLookProperty {
		public int activeIndex;
	}
}
