/*
 * Fits a string into a UI Text's rect: it lays the text out with the component's own settings and,
 * if not all characters are visible, truncates and appends an ellipsis.
 */
using UnityEngine;
using UnityEngine.UI;

public static class TextExtension   
{
	public static void SetTextWithEllipsis(this Text textComponent, string value)
	{
		TextGenerator textGenerator = new TextGenerator ();
		RectTransform rectTransform = textComponent.GetComponent<RectTransform>();
		TextGenerationSettings generationSettings = textComponent.GetGenerationSettings(rectTransform.rect.size);
		textGenerator.Populate(value, generationSettings);
		int truncatedIndex = textGenerator.characterCountVisible;
		string displayedString = value;
		if(value.Length > truncatedIndex)
		{
			// With 10 of 15 characters visible, the first 9 plus "…" are kept; Max stops a zero
			// count from going negative.
			displayedString = value.Substring (0, Mathf.Max(0, truncatedIndex-1));
			displayedString += "…";
		}
		textComponent.text = displayedString;
	}
}
