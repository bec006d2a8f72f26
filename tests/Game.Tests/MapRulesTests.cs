/*
 * Checks game rules that need little or no play: the validators and their error texts, and the
 * private handler factory in WWWManager, reached through reflection. It also checks which map and
 * POI taps each tutorial step allows, and how the two caches evict. Only the tutorial and
 * layered-cache tests start a session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DrasaNia;
using Xunit;

public class MapRulesTests
{
    [Fact]
    public void ValidatorsReportTheFirstFailureWithTheFieldsName()
    {
        // All validators report into one list, so the final assertion shows one message per failed
        // Validate call and none for passes. For the empty name, the compound reports only its
        // first failure, "Name cannot be empty", and not the length message.
        var errors = new List<string>();
        Assert.False(new EmailValidator(errors.Add, "Email").Validate("ann.x.io"));
        Assert.True(new EmailValidator(errors.Add, "Email").Validate("a@b"));
        // "1234567" has 7 characters, over the maximum of 6.
        Assert.False(new StringLengthValidator(errors.Add, "Password", 4, 6).Validate("1234567"));
        Assert.True(new StringLengthValidator(errors.Add, "Password", 4, 6).Validate("1234"));
        var compound = new CompoundValidator(errors.Add, "Name");
        compound.Add(new NonEmptyValidator(errors.Add, "Name"));
        compound.Add(new StringLengthValidator(errors.Add, "Name", 4, 6));
        Assert.False(compound.Validate(""));
        Assert.Equal(new[] { "Enter a valid email address", "Password must be at most 6 characters", "Name cannot be empty" }, errors);
    }

    /// <summary>What WWWManager's handler for a call passes on, for an answer with this status and body.</summary>
    static string Handle(bool success, string body)
    {
        string result = null;
        // MakeHandler is a private static generic method. Closing it over string and invoking it
        // with a parser, a success callback and an error callback returns the handler that takes
        // the success flag, the parsed JSON and the raw text.
        MethodInfo make = typeof(WWWManager).GetMethod("MakeHandler", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(string));
        var handler = (Action<bool, SimpleJSON.JSONNode, string>)make.Invoke(null, new object[]
        {
            (Func<SimpleJSON.JSONNode, string>)(json => "parsed " + json["user"]["username"]), (Action<string>)(v => result = v), (Action<string>)(e => result = "failed " + e)
        });
        // result holds whichever callback ran, or null if neither did.
        handler(success, SimpleJSON.JSON.Parse(body), body);
        return result;
    }

    [Fact]
    public void AnAnswersSuccessAndErrorFieldsDecideBetweenItsParserAndItsError()
    {
        Assert.Equal("parsed ann", Handle(true, "{\"user\":{\"username\":\"ann\"}}"));
        // A success field of false fails even when the status was true. An error object passes on
        // its first value. With no error field, the raw body is passed on. An error field alone
        // fails a successful answer. A failed status without success or error fields passes the
        // raw body.
        Assert.Equal("failed Wrong password", Handle(false, "{\"success\":false,\"error\":\"Wrong password\"}"));
        Assert.Equal("failed first", Handle(true, "{\"success\":false,\"error\":{\"0\":\"first\",\"1\":\"second\"}}"));
        Assert.Equal("failed {\"success\":false}", Handle(true, "{\"success\":false}"));
        Assert.Equal("failed taken", Handle(true, "{\"error\":\"taken\"}"));
        Assert.Equal("failed {\"message\":\"down\"}", Handle(false, "{\"message\":\"down\"}"));
    }

    [Fact]
    public void TheTutorialsStepDecidesWhichMapAndPoiTapsItTakesAndItShowsNoInfoBox()
    {
        TutorialWorld.Start();
        TutorialWorld.Tutorial();
        TutorialManager tutorial = Managers.TutorialManager;
        // Each tuple gives a step, whether it allows map taps and whether it allows the cafe tap.
        // The bank tap and the info box are refused at all four steps.
        foreach (var (step, map, cafe) in new[] { (TutorialStep.Step1_1, false, false), (TutorialStep.Step4_1, true, false), (TutorialStep.Step5_1, false, true), (TutorialStep.Step8_1, true, false) })
        {
            // Setting CurrentStep by reflection jumps straight to the step without playing the
            // ones before it.
            typeof(TutorialManager).GetProperty("CurrentStep").SetValue(tutorial, step);
            Assert.Equal(new[] { map, cafe, false, false }, new[] { tutorial.CanClickOnMap(), tutorial.CanClickOnPOI("poi-cafe"), tutorial.CanClickOnPOI("poi-bank"), tutorial.CanShowInfo() });
        }
    }

    [Fact]
    public void CachesForgetTheLeastRecentlyUsedEntryAndTheDeviceLayerKeepsMoreForANewStart()
    {
        // With a capacity of 2, reading "a" makes it the most recently used entry, so adding "c"
        // evicts "b".
        var memory = new FixedSizeMemoryCache<string, int>(2);
        memory["a"] = 1;
        memory["b"] = 2;
        Assert.Equal(1, memory["a"]);
        memory["c"] = 3;
        Assert.True(memory.ContainsKey("a"));
        Assert.False(memory.ContainsKey("b"));

        MapSession.Start();
        // With sizes 1 and 2, adding a third key drops t1 while t2 and t3 stay readable. A fresh
        // cache with the same sizes still returns t3, so the second layer outlives the instance.
        var layered = new LayeredCache<string, List<int>>(1, 2);
        layered["t1"] = new List<int> { 1 };
        layered["t2"] = new List<int> { 2 };
        layered["t3"] = new List<int> { 3 };
        Assert.False(layered.ContainsKey("t1"));
        Assert.Equal(new List<int> { 2 }, layered["t2"]);
        Assert.Equal(new List<int> { 3 }, layered["t3"]);
        Assert.Equal(new List<int> { 3 }, new LayeredCache<string, List<int>>(1, 2)["t3"]);
    }
}
