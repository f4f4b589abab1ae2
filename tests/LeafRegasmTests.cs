using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ObdaRa.Utils.Options;
using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;
using Xunit;

public class LeafRegasmTests
{
    static readonly Type Reg = Type.GetType("LeafRegasm.Reg, LeafRegasm", true);

    static LeafRegasmTests()
    {
        // Reg reads and writes the options in the agent's folder but does not create it.
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            RallaLix.Model.Properties.Settings.Default.AGENT_NAME_WOEXT));
    }

    static object Call(string name, params object[] args)
    {
        try
        {
            return Reg.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    static int Main(params string[] args)
    {
        return (int)Call("Main", new object[] { args });
    }

    [Fact]
    public void GroupsSplitOnSemicolonAndTasksKeepTheirValues()
    {
        var map = (Dictionary<string, List<string>>)Call("ParsArgs", new object[] {
            new[] { "/regasm", "a.dll", "/codebase;", "/readydrop /rdfolder=x;", "/regasm b.dll" } });

        Assert.Equal(new[] { "\"a.dll\" /codebase", "\"b.dll\"" }, map["regasm"]);
        Assert.Equal(new[] { "/rdfolder=x" }, map["readydrop"]);
        Assert.Equal(2, map.Count);
    }

    [Fact]
    public void WrongFormatIsReportedAndExitsWithOne()
    {
        Assert.Equal("Incorrect input string format.",
            Assert.Throws<Exception>(() => Call("ParsArgs", new object[] { new[] { "/readydrop;" } })).Message);

        StringWriter output = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            Assert.Equal(1, Main());
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("Incorrect input string format.", output.ToString());
    }

    [Fact]
    public void ReadyDropWritesBothOptionFilesWithValuesCarriedOn()
    {
        // Values cannot hold '/', the switch character: the folder is given with backslashes.
        string first = Path.Combine(Path.GetTempPath(), "rd-first").Replace('/', '\\');
        string second = Path.Combine(Path.GetTempPath(), "rd-second").Replace('/', '\\');

        Assert.Equal(0, Main("/readydrop /rdfolder=" + first + " /rdshrtenable=1;", "/readydrop /rdfolder=" + second));

        Assert.True(Directory.Exists(first) && Directory.Exists(second));
        // Each option set is saved where it was first loaded from.
        FieldInfo file = typeof(BaseOptions).GetField("optionsFilePath", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Contains(second, File.ReadAllText((string)file.GetValue(CloudOptions.Instance)));
        Assert.Contains(second, File.ReadAllText((string)file.GetValue(RemoteOptions.Instance)));
        // rdshrtenable=1 from the first group still holds for the second.
        Assert.True(RemoteOptions.Instance.AppOptions.EnableReadyDropFolder);
    }

    [Fact]
    public void AutoRunIsSetAndCleared()
    {
        Assert.Equal(0, Main("/addautorun"));
        Assert.True(Configuration.AutoRun);

        Assert.Equal(0, Main("/removeautorun"));
        Assert.False(Configuration.AutoRun);
    }
}
