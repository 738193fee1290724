/*
 * Response shapes whose items sit in a result list: IAP products, and languages with a revision
 * and file URL.
 */
using System.Collections.Generic;

namespace QuaroNor.Parse {

	public class IAPProductResponse {
		public List<IAPProduct> result;
	}

	public class LanguageResponse {
		public class Language {
			public int revision;
			public string languageCode;
			public string languageName;
			public LanguageFile file;
		}
		public class LanguageFile {
			public string name;
			public string url;
		}
		public List<Language> result;
	}
}
