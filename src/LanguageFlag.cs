/*
 * Tags an object with the language it represents.
 */
using UnityEngine;

public class LanguageFlag : MonoBehaviour 
{
	public LanguageType language;
}
