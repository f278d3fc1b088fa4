/*
 * Loads the options file for a language by putting the language code in place of "param1" in a
 * path template. The template is kept, so ChangeLanguage can reload the file for another language
 * into the same table.
 */
using Library.LibraryBLL.DataFile;
using System;

namespace Library.LibraryBLL.Services.Options
{
	public class OptionsService : DataFile<OptionsDTO>
	{
		#region Variables

		private string _optionsFilePath;

		#endregion

		#region Ctor

		public OptionsService(string optionsFilePath, string languageCode)
			: base(optionsFilePath.Replace("param1", languageCode), "Name")
		{
			_optionsFilePath = optionsFilePath;
		}

		#endregion

		#region Methods

		public void ChangeLanguage(string languageCode)
		{
			base.Load(_optionsFilePath.Replace("param1", languageCode), "Name");
		}

		#endregion
	}
}
