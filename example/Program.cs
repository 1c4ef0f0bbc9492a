/*
 * Either translates a text through GoogleTranslateService or runs one analysis engine and prints
 * its whole result as indented JSON. The first argument chooses the mode. Arguments after the
 * positional ones are Name=value settings copied into Options by reflection, except Class, which
 * goes to the engine lookup. Exit codes are 0 on success, 2 for too few arguments and 1 when
 * translation throws.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Cognitive.Text.Analysis;
using UiPath.Cognitive.Text.Translate;

namespace Example
{
    /// <summary>
    /// Analyzes a text with one engine and prints the whole result, or translates a text:
    /// <c>ENGINE "TYPES" "TEXT" [Name=value ...]</c> or <c>Translate SOURCE TARGET "TEXT" Key=K BaseServiceUrl=URL</c>.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var translate = args.Length > 0 && args[0] == "Translate";
            // Translation takes four positional arguments (Translate, SOURCE, TARGET, TEXT) and
            // analysis takes three (ENGINE, TYPES, TEXT); everything after them is a setting.
            var positional = translate ? 4 : 3;
            if (args.Length < positional)
            {
                Console.Error.WriteLine("usage: ENGINE \"TYPES\" \"TEXT\" [Name=value ...] | Translate SOURCE TARGET \"TEXT\" Key=K BaseServiceUrl=URL");
                return 2;
            }

            var options = new Options();
            string serviceClass = null;
            foreach (var setting in args.Skip(positional).Select(arg => arg.Split(new[] { '=' }, 2)))
            {
                if (setting[0] == "Class")
                {
                    serviceClass = setting[1];
                }
                else
                {
                    // The name must match a public Options property exactly, and the value is
                    // always a string, so only string properties can be set this way.
                    typeof(Options).GetProperty(setting[0]).SetValue(options, setting[1]);
                }
            }

            if (translate)
            {
                try
                {
                    Console.WriteLine(await GoogleTranslateService.Translate(options.Key, args[3], args[1], args[2], CancellationToken.None, options.BaseServiceUrl));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return 1;
                }
                return 0;
            }

            var engine = (Engine)Enum.Parse(typeof(Engine), args[0]);
            // Finds the flags enum by the name <Engine>AnalysisTypes in Engine's namespace, so
            // Google gives GoogleAnalysisTypes. Enum.Parse accepts comma-separated names such as
            // "Language, Sentiment" as one combined value. When no such type exists, TYPES is
            // ignored.
            var typesEnum = typeof(Engine).Assembly.GetType(typeof(Engine).Namespace + "." + engine + "AnalysisTypes");
            if (typesEnum != null)
            {
                options.AnalysisType = (Enum)Enum.Parse(typesEnum, args[1]);
            }

            var result = TextServiceProvider.GetEngine(engine, serviceClass).Analyze(args[2], options);
            Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
            return 0;
        }
    }
}
