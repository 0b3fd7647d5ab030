/*
 * JSON shapes for description data: a language list and descriptions whose items each pair a
 * language with a string, all deriving from HttpBaseResponse.
 */
using UnityEngine;

public class HttpDescriptionData : HttpBaseResponse {
	public HttpLanguage[] languages;
	public HttpDescription[] descriptions;
}

public class HttpLanguage : HttpBaseResponse{
	public string name;
}

public class HttpDescription : HttpBaseResponse {
	public string descriptionCode;
	public HttpDescriptionItem[] descriptionItems;
}

public class HttpDescriptionItem : HttpBaseResponse {
	public string language;
	public string descriptionItem;
}
