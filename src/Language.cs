/*
 * Defines a closed set of language values, each holding a short code, with a static table giving
 * every code a character string. Code compares languages by code through isLanguage, and Chars
 * reads the table entry for the instance's code.
 */
using System.Collections.Generic;

public sealed class Language {
	public readonly string value;

	public Language(string value) {
		this.value = value;
	}

	public string Chars {
		get {
			// Every static instance below has an entry; a Language built with any other code
			// throws KeyNotFoundException here.
			return LanguageChars[this.value];
		}
		// Assignments are ignored.
		set{
		}
	}

	public bool isLanguage(string language) {
		// Exact, case-sensitive match: "DE" does not match GERMAN.
		return this.value.Equals(language);
	}

	public static readonly Language GERMAN = new Language("de");
	public static readonly Language SPANISH = new Language("es");
	public static readonly Language FINNISH = new Language("fi");
	public static readonly Language FRENCH = new Language("fr");
	public static readonly Language ITALIAN = new Language("it");
	public static readonly Language DUTCH = new Language("nl");
	public static readonly Language POLISH = new Language("pl");
	public static readonly Language RUSSIAN = new Language("ru");
	public static readonly Language SWEDISH = new Language("sv");
	public static readonly Language TURKISH = new Language("tr");
	public static readonly Language DANISH = new Language("da");
	public static readonly Language GREEK = new Language("el");
	public static readonly Language ENGLISH = new Language("en");
	public static readonly Language NORWEGIAN = new Language("nb");
	public static readonly Language PORTUGUESE = new Language("pt");

	/// <summary>
	/// Keyed by the same codes as the instances above, one entry each; every string ends with "?".
	/// </summary>
	public static Dictionary<string, string> LanguageChars = new Dictionary<string, string>() {
		{"da", "DEFGÉABCÅLMNOÆHIJKUTVØPSRY?"},
		{"de", "DEFGABCLMÄNOHIJKÜUTWVQPSRÖYXZ?"},
		{"el", "μνξοθικλδεζηαβγέάίήΙϊωψώύόσςρπχφυτ?"},
		{"en", "DEFGABCLMNOHIJKUTWVQPSRYXZ?"},
		{"es", "DÍEFGÉABCLMNOÁHIJUTVQPÚSRYXÑZÓ?"},
		{"fi", "DEFGABLMÄNOHIJKUTVPSRÖY?"},
		{"fr", "DEÏFÎGÉAÈËBÊCLMÇNOHIJKÂUTWVQPSRÔYXZ?"},
		{"it", "DEFGABCLMNOHIÀKUTVQPÙSRYZ?"},
		{"nb", "DEFGÉABCLÅMNOÆHIJKUTVØPSRY?"},
		{"nl", "DEFGABCLMNOHIJKUTWVPSRYXZ?"},
		{"pl", "DEFGABCLMNOĘHŚIJKUTWĆŃPĄSRŁYÓZŹŻ?"},
		{"pt", "ÍDEFGÉABÊCLMNÇOHÁIÃJKÂUTVQPÚSRÔÕYXÓZ?"},
		{"ru", "CЙИЛКНМПОБАГВЕДЗЖЫШЩЮЯЬЭТУРСЦЧФХ?"},
		{"sv", "DEFGÉABCÅLMÄNOHIJKUTWVQPSRÖYXZ?"},
		{"tr", "DEFGABCLMŞNÇOHIĞJKUÜTVPSRÖYZı?"}
	};
}
