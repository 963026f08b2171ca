using System;using System.IO;using System.Text;using System.Text.RegularExpressions;using System.Globalization;namespace SimpleJSON{
public static class JSON
{
	public static JSONNode Parse(string aJSON)
	{
		return JSONNode.Parse(aJSON);
	}
}}
