/// <summary>
/// The languages a flag can stand for; each member is the language's code in Language.
/// </summary>
public enum LanguageType
{
	de,
	es,
	fi,
	fr,
	it,
	nl,
	pl,
	ru,
	sv,
	tr,
	da,
	el,
	en,
	nb,
	pt
}
