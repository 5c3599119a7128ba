/*
 * Defines the command-line options for starting the local storefront server and saves part of them
 * to a hidden JSON file next to the executable. GetConfiguration and SaveConfiguration both find
 * that file through GetConfigFilePath. Both return Result objects and turn any exception into an
 * error with code 500 instead of throwing. Only Token and Port are written, so a loaded
 * configuration has DirectoryPath and Save at their initializer defaults.
 */
using CommandLine;
using CommandLine.Text;
using Storefront.Shared.Models;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace Storefront.Site.Local.Models
{
    public class StartOptions
    {
        [Option('t', "token", Required = false, HelpText = "The storefront API token. Required when saving or without configuration.")]
        public string Token { get; set; }

        [Option('d', "directory-path", Required = false, HelpText = "The path to the files folder.")]
        public string DirectoryPath { get; set; } = Environment.CurrentDirectory;

        [Option('p', "port", Required = false, HelpText = "The localhost port to use.")]
        public int? Port { get; set; } = 5501;

        [Option("save", Required = false, HelpText = "Saves the current configuration.")]
        public bool Save { get; set; }

        /// <summary>
        /// The path is built from the running executable's folder rather than the working
        /// directory, so the same file is found wherever the server is started.
        /// </summary>
        static string GetConfigFilePath()
        {
            string processPath = Environment.ProcessPath;
            string directory = Path.GetDirectoryName(processPath);
            return Path.Combine(directory, "storefront.config");
        }

        public static Result<StartOptions> GetConfiguration()
        {
            try
            {
                var configPath = GetConfigFilePath();

                // A missing file gives an error result, not a default configuration.
                if (!File.Exists(configPath))
                    return Result.Error<StartOptions>($"[storefront.exe] - Config file not found!", 500);

                var fileContent = File.ReadAllText(configPath);
                // Only Token and Port appear in the saved JSON, so every other property keeps its
                // initializer value.
                var config = JsonSerializer.Deserialize<StartOptions>(fileContent);

                return Result.Success(config);
            }
            catch (Exception e)
            {
                return Result.Error<StartOptions>($"[storefront.exe] - {e.Message}", 500);
            }
        }

        public static Result SaveConfiguration(StartOptions options)
        {
            try
            {
                var configPath = GetConfigFilePath();
                // This anonymous object limits what is persisted to the token and the port.
                var toSave = new
                {
                    options.Token,
                    options.Port
                };

                var json = JsonSerializer.Serialize(toSave);
                // The Hidden attribute is cleared first because File.WriteAllText on an existing
                // hidden file throws UnauthorizedAccessException on Windows.
                if (File.Exists(configPath))
                    File.SetAttributes(configPath, File.GetAttributes(configPath) & ~FileAttributes.Hidden);
                File.WriteAllText(configPath, json);
                // The file is hidden again after every write, including the first one.
                File.SetAttributes(configPath, File.GetAttributes(configPath) | FileAttributes.Hidden);

                return Result.Success();
            }
            catch (Exception e)
            {
                return Result.Error($"[storefront.exe] - {e.Message}", 500);
            }
        }

        /// <summary>
        /// The Usage attribute makes the CommandLine help output render these examples as sample
        /// command lines.
        /// </summary>
        [Usage()]
        public static IEnumerable<Example> Examples
        {
            get
            {
                return new List<Example>() {
                    new Example("Starts the server on the current directory", new StartOptions()
                    {
                       Token = "xXxXxXxXxX",
                       DirectoryPath = string.Empty,
                       Port = null,
                   }),

                     new Example("Starts the server on the current directory and save the token", new StartOptions()
                    {
                       Token = "xXxXxXxXxX",
                       DirectoryPath = string.Empty,
                       Port = null,
                       Save = true
                   }),

                    new Example("Starts the server on different directory", new StartOptions()
                    {
                        Token = "xXxXxXxXxX",
                        DirectoryPath = @"C:\Temp\MyTemplates",
                        Port = null,
                        Save = true
                    })
                };
            }
        }
    }
}
