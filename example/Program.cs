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
            var positional = translate ? 4 : 3;
            if (args.Length < positional)
            {
                Console.Error.WriteLine("usage: ENGINE \"TYPES\" \"TEXT\" [Name=value ...] | Translate SOURCE TARGET \"TEXT\" Key=K BaseServiceUrl=URL");
                return 2;
            }

            var settings = args.Skip(positional).Select(arg => arg.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : string.Empty);

            if (translate)
            {
                settings.TryGetValue(nameof(Options.Key), out var key);
                settings.TryGetValue(nameof(Options.BaseServiceUrl), out var baseServiceUrl);
                try
                {
                    Console.WriteLine(await GoogleTranslateService.Translate(key, args[3], args[1], args[2], CancellationToken.None, baseServiceUrl));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    return 1;
                }
                return 0;
            }

            var engine = (Engine)Enum.Parse(typeof(Engine), args[0]);
            var options = new Options();
            var typesEnum = typeof(Engine).Assembly.GetType(typeof(Engine).Namespace + "." + engine + "AnalysisTypes");
            if (typesEnum != null)
            {
                options.AnalysisType = (Enum)Enum.Parse(typesEnum, args[1]);
            }

            settings.TryGetValue("Class", out var serviceClass);
            foreach (var setting in settings.Where(setting => setting.Key != "Class"))
            {
                typeof(Options).GetProperty(setting.Key).SetValue(options, setting.Value);
            }

            var result = TextServiceProvider.GetEngine(engine, serviceClass).Analyze(args[2], options);
            Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
            return 0;
        }
    }
}
