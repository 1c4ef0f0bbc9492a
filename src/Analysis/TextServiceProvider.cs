using System;
using System.Diagnostics;
using UiPath.Cognitive.Text.Analysis.Impl;
using UiPath.Cognitive.Properties;

namespace UiPath.Cognitive.Text.Analysis {

    /// <summary>
    /// Provides text analytics depending on the engine being specified
    /// </summary>
    public static class TextServiceProvider {

        /// <summary>
        /// Provides an instance of the analyzing component depending on the engine parameter
        /// </summary>
        /// <param name="engine">The analytics engine</param>
        /// <param name="serviceImplementationClass">An implementing class, in case the engine is <see cref="Engine.External"/>. This parameter is not used for any other value for the engine parameter.</param>
        /// <returns>The text analytics service</returns>
        public static ITextService GetEngine(this Engine engine, string serviceImplementationClass = null) {
            // An Engine value with no case returns null rather than throwing.
            ITextService textService = null;
            switch (engine) {
                case Engine.Microsoft:
                    textService = new MicrosoftTextService();
                    break;
                case Engine.Google:
                    textService = new GoogleTextService();
                    break;
                case Engine.IbmWatson:
                    textService = new IbmWatsonTextService();
                    break;
                case Engine.IbmWatsonNlu:
                    textService = new IbmWatsonNluTextService();
                    break;
                case Engine.StanfordCoreNlp:
                    textService = new StanfordCoreNlpTextService();
                    break;
                case Engine.External:
                    // The class name is used only for External and ignored for every other engine.
                    textService = LoadExternalService(serviceImplementationClass);
                    break;
            }
            return textService;
        }

        /// <summary>
        /// The name goes to Type.GetType, so a type outside this assembly or mscorlib needs an
        /// assembly-qualified name. An unknown name gives null, and CreateInstance then throws.
        /// </summary>
        private static ITextService LoadExternalService(string serviceImplementationClass) {
            ITextService textService = null;
            try {
                // The type needs a public parameterless constructor and must implement
                // ITextService, or the cast throws.
                textService =
                    (ITextService)Activator.CreateInstance(Type.GetType(serviceImplementationClass));
            }
            catch (Exception e) {
                // The failure is traced with the class name and then rethrown unchanged to the
                // caller.
                Trace.TraceError(UiPath_Cognitive.ErrorLoadingExternal, serviceImplementationClass, e.ToString());
                throw;
            }
            return textService;
        }
    }
}
