/*
 * Contract for localized texts keyed by integer ids. It covers selecting and checking languages,
 * reading an entry alone, with arguments or as a string map, creating entries (optionally within
 * an id range) and editing texts.
 */
using System.Collections.Generic;

public interface IDralaviaLocaIOManager
{
	string Language { get; set; }

	bool HasLanguage(string _Lng);

	string Get(int id);

	string Get(int id, object[] args);

	Dictionary<string, string> GetAll(int id);

	int Create(string comment);

	int Create(string localizedText, string comment);

	int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit);

	void Edit(int id, string newText);

	void Edit(int id, string language, string newText);
}
