/*
 * Parses launcher command lines and checks the result: default values, how switches and keys are
 * matched, which process configurations are selected, how bad or unknown arguments are reported,
 * and the wrapped usage text.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
	// The launcher's command line, parsed as LaunchXSA.exe parses it: the configuration service first.
	[Collection("InstrumentServices")]
	public class UtilityExeCmdLineArgsTests
	{
		private static LauncherUtils.CmdLineArgs Parse(params string[] args)
		{
			// A new configuration service is registered on every parse, so each test sees the same
			// enabled configurations, SA and VXT.
			InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration());
			return new LauncherUtils.CmdLineArgs(args);
		}

		[Fact]
		public void NoArgumentSelectsEveryEnabledConfigurationWithDefaults()
		{
			LauncherUtils.CmdLineArgs cmdLine = Parse();

			Assert.True(cmdLine.ParsedOK);
			Assert.False(cmdLine.HasProcessArgument);
			// With no /Process argument, every enabled configuration is selected. The stagger and
			// overlap take their defaults of 20 and 2000 ms.
			Assert.Equal(new[] { "SA", "VXT" }, cmdLine.ProcessConfigurations.Where(kvp => kvp.Value).Select(kvp => kvp.Key));
			Assert.False(cmdLine.Quiet || cmdLine.ShowUsage || cmdLine.Simulate);
			Assert.Equal(20, cmdLine.LaunchStaggerMs);
			Assert.Equal(2000, cmdLine.OverlapWithXsaMS);
		}

		[Fact]
		public void SwitchesAndValuesMatchAnyCaseAndAlternateKeys()
		{
			// Switches may start with / or -, and keys match in any case. Values follow a colon or
			// an equals sign. Short or alternate keys such as /O, /sim, /module and -? are
			// accepted.
			LauncherUtils.CmdLineArgs cmdLine = Parse("/Q", "-?", "/sim", "/stagger:5000", "/O=250", "/module:VXT");

			Assert.True(cmdLine.ParsedOK);
			Assert.True(cmdLine.Quiet && cmdLine.ShowUsage && cmdLine.Simulate);
			Assert.Equal(5000, cmdLine.LaunchStaggerMs);
			Assert.Equal(250, cmdLine.OverlapWithXsaMS);
			Assert.True(cmdLine.HasProcessArgument);
			Assert.False(cmdLine.ProcessConfigurations["SA"]);
			Assert.True(cmdLine.ProcessConfigurations["VXT"]);
			Assert.Empty(cmdLine.UnknownArgs);
		}

		[Fact]
		public void RepeatedOptionKeepsItsFirstValueInAnyCase()
		{
			// Later repeats of an option are ignored whatever their case, so the stagger stays
			// 500.
			LauncherUtils.CmdLineArgs cmdLine = Parse("/q", "/Q", "/Stagger:500", "/STAGGER:900");

			Assert.True(cmdLine.ParsedOK);
			Assert.True(cmdLine.Quiet);
			Assert.Equal(500, cmdLine.LaunchStaggerMs);
		}

		[Fact]
		public void ProcessListSelectsEachNamedConfiguration()
		{
			LauncherUtils.CmdLineArgs cmdLine = Parse("/Process:SA|VXT");

			Assert.True(cmdLine.ProcessConfigurations["SA"] && cmdLine.ProcessConfigurations["VXT"]);
		}

		[Theory]
		[InlineData("/Process:SA|Nope", "Nope")]
		[InlineData("/Process:M9391", "M9391")]   // disabled in the settings
		public void UnknownOrDisabledConfigurationIsAnError(string arg, string named)
		{
			// In both cases exactly one error of Error severity is reported, and its text ends
			// with the offending name.
			LauncherUtils.CmdLineArgs cmdLine = Parse(arg);

			Assert.False(cmdLine.ParsedOK);
			ArgumentParseError error = Assert.Single(cmdLine.ParseErrors);
			Assert.Equal(EventLogEntryType.Error, error.Severity);
			Assert.Contains("unknown or disabled process configurations", error.ToString());
			Assert.EndsWith(named, error.ToString());
		}

		[Theory]
		[InlineData("/Stagger:abc")]
		[InlineData("/o")]
		[InlineData("/q:maybe")]
		public void BadValueIsAnErrorNamingTheArgument(string arg)
		{
			// A non-numeric value, a value-taking switch given no value, and a flag given a value
			// it cannot read each fail, with an error that starts by quoting the argument.
			LauncherUtils.CmdLineArgs cmdLine = Parse(arg);

			Assert.False(cmdLine.ParsedOK);
			Assert.StartsWith("Argument '" + arg + "'", Assert.Single(cmdLine.ParseErrors).ToString());
		}

		[Fact]
		public void UnknownSwitchesAreKeptAndOrphansAreNot()
		{
			// Only arguments that look like switches are kept as unknown, so a bare word such as
			// orphan is left out of UnknownArgs. Args still keeps every raw argument in order.
			LauncherUtils.CmdLineArgs cmdLine = Parse("/cdf:file.cdf", "orphan", "/q");

			Assert.True(cmdLine.ParsedOK);
			Assert.Equal(new[] { "/cdf:file.cdf" }, cmdLine.UnknownArgs.Select(a => a.RawData));
			Assert.Equal(new[] { "/cdf:file.cdf", "orphan", "/q" }, cmdLine.Args);
		}

		[Fact]
		public void UsageListsVisibleArgumentsAndConfigurationsWrapped()
		{
			// At width 40 the text wraps into the description, the program name with its switches,
			// continuation lines indented nine spaces, each argument's help, and the valid
			// configurations joined by a bar.
			string usage = Parse().CreateShowUsageText("LaunchXSA.exe", "Starts the application.", "Start every enabled process configuration.", 40);
			string[] lines = usage.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

			Assert.Equal("Starts the application.", lines[0]);
			Assert.Equal("Usage: LaunchXSA.exe [/h]", lines[1]);
			Assert.Equal("         [/Process:<list>]", lines[2]);
			Assert.Contains("  /h or /?: Show usage help", lines);
			Assert.Contains("  /Process or /Module: List of", lines);
			Assert.Contains("Valid process configurations: SA|VXT", lines);
			Assert.DoesNotContain("/Stagger", usage);   // not customer-visible
			Assert.All(lines, line => Assert.True(line.Length <= 40, line));
		}

		[Fact]
		public void UsageKeepsAWordLongerThanAnIndentedLineWhole()
		{
			string usage = Parse().CreateShowUsageText("LaunchXSA.exe", "Starts the application.", "Start every enabled process configuration.", 20);

			// At width 20 the program name with [/h] cannot follow "Usage:", so it moves whole to
			// the next indented line, even though that line then exceeds the width.
			Assert.Contains("Usage:" + Environment.NewLine + "         LaunchXSA.exe [/h]", usage);
		}
	}
}
