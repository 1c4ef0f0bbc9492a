namespace UiPath.Cognitive.Text.Analysis {

    /// <summary>
    /// Represents a text analysis result using IBM Watson
    /// </summary>
    public class IbmWatsonResult : Result {

    }
}
