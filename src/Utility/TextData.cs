using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Utility
{
	/// <summary>
	/// Texts by id from the table Resources/TextData (tab separated: Id, then one column per
	/// SystemLanguage name), in AppLanguage.Language.
	/// </summary>
	public static class TextData
	{
		private const string TablePath = "TextData";
		private const string FontPath = "FontAsset";

		private static string[] _Header;
		private static Dictionary<string, string[]> _Rows;

		/// <summary>
		/// The font of the FontAsset prefab in Resources, or null when there is none.
		/// </summary>
		public static Font Font
		{
			get
			{
				var prefab = Resources.Load<GameObject>(FontPath);
				var asset = prefab != null ? prefab.GetComponent<FontAsset>() : null;
				return asset != null ? asset.Data : null;
			}
		}

		/// <summary>
		/// Falls back to English, then to the id itself when the table has no such row.
		/// </summary>
		public static string Get(this string id)
		{
			if (id == null)
			{
				return null;
			}

			Load();
			string[] row;
			if (!_Rows.TryGetValue(id, out row))
			{
				return id;
			}

			return Cell(row, AppLanguage.Language.ToString())
				?? Cell(row, nameof(SystemLanguage.English))
				?? id;
		}

		private static void Load()
		{
			if (_Rows != null)
			{
				return;
			}

			_Header = new string[0];
			_Rows = new Dictionary<string, string[]>();
			var asset = Resources.Load<TextAsset>(TablePath);
			if (asset == null)
			{
				return;
			}

			var lines = asset.text.Split('\n');
			_Header = lines[0].TrimEnd('\r').Split('\t');
			for (int i = 1; i < lines.Length; i++)
			{
				var cells = lines[i].TrimEnd('\r').Split('\t');
				if (cells[0].Length > 0)
				{
					_Rows[cells[0]] = cells;
				}
			}
		}

		/// <summary>
		/// Null when the language has no column or its cell is empty.
		/// </summary>
		private static string Cell(string[] row, string language)
		{
			int column = Array.IndexOf(_Header, language);
			if (column < 1 || column >= row.Length || row[column].Length == 0)
			{
				return null;
			}
			return row[column];
		}
	}
}
