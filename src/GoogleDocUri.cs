// A config spreadsheet the localization table may be fetched from (inspector list).
[System.Serializable]
public class GoogleDocUri
{
    public string name;
    public string docID;
    public string sheetID;
}
