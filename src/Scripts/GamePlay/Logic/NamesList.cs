/*
 * Holds fixed pools of given names, split into male and female, and one shared surname pool, as
 * static arrays that callers read without needing an instance even though the class is a
 * MonoBehaviour.
 */
using UnityEngine;

public class NamesList : MonoBehaviour
{
	/// <summary>
	/// 16 entries, so valid indices run 0 to 15; these arrays are public and not readonly, so any
	/// caller can reassign or edit them.
	/// </summary>
	public static string[] maleNames = {"Akira", "Takumi", "Tadashi", "Susumu", "Sho", "Shiro", "Shinji", "Ryota", "Ryuu", "Orochi", "Masayuki", "Masanori", "Mamoru", "Koichi", "Katsu", "Hiroshi"};
	/// <summary>
	/// 18 entries, so an index range taken from maleNames does not cover every name here.
	/// </summary>
	public static string[] femaleNames = {"Aimi", "Akane", "Arisu", "Asuka", "Ayumi", "Bunko", "Chiyo", "Eri", "Haru", "Hitomi", "Hotaru", "Katsumi", "Kumiko", "Kyoko", "Midori", "Nana", "Ren", "Rika"};
	/// <summary>
	/// 41 entries, shared by both sexes.
	/// </summary>
	public static string[] surnames = {"Arata", "Arakaki", "Hirabayashi", "Hirai", "Hirano", "Hiraoka", "Hirata", "Hirayama", "Hironaka", "Hirose", "Hirota", "Hoga", "Hokama", "Honda", "Hora", "Hori", "Horie", "Horiuchi", "Hoshino", "Ichikawa", "Ida", "Ide", "Igarashi", "Ige", "Iha", "Iida", "Itoh", "Iwai", "Iwamoto", "Iwasaki", "Iwata", "Izumi", "Jin", "Jo", "Juba", "Kaba", "Kagawa", "Kai", "Kajiwara", "Kamei", "Kamiya"};
}
