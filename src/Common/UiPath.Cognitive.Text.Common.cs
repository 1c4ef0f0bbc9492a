namespace UiPath.Cognitive.Text.Common
{
    //
    // Summary:
    //     Specifies the set of service types that Google Cloud Platform exposes.
    internal enum GoogleServiceType
    {
        //
        // Summary:
        //     Specifies the Google Natural Language Processing API from Google Cloud Machine
        //     Learning toolkit.
        [GoogleRestServiceAttribute("Natural Language Processing service", "https://language.googleapis.com", "v1/documents:annotateText")]
        LanguageProcessing = 0,
        //
        // Summary:
        //     Specifies the Translate API from Google Cloud Machine Learning toolkit.
        [GoogleRestServiceAttribute("Translate service", "https://translation.googleapis.com", "language/translate/v2")]
        Translate = 1
    }
}
