/*
 * Builds an Adv.ScriptData from six commands with ids 10 to 15 through JsonUtility and checks that
 * Progress is a zero-based index while JumpById takes command ids.
 */
using Xunit;

// Adv.ScriptData: the chapter script's jumps, loaded the way the bundle loads it
public class ScriptDataTests : GameTest
{
	/// <summary>
	/// Positions 0 to 5: labels at 0 and 4, a choice at 2 and 3.
	/// </summary>
	static Adv.ScriptData Script()
	{
		var data = UnityEngine.ScriptableObject.CreateInstance<Adv.ScriptData>();
		UnityEngine.JsonUtility.FromJsonOverwrite(@"{""commands"":[
			{""id"":10,""commandName"":""label"",""args"":[""top"","""","""","""","""","""",""""]},
			{""id"":11,""commandName"":""message"",""args"":[""a"","""","""","""","""","""",""""]},
			{""id"":12,""commandName"":""start_sel_text"",""args"":["""","""","""","""","""","""",""""]},
			{""id"":13,""commandName"":""sel_text"",""choiceNumber"":2,""args"":[""x"","""","""","""","""","""",""""]},
			{""id"":14,""commandName"":""label"",""args"":[""end"","""","""","""","""","""",""""]},
			{""id"":15,""commandName"":""message"",""args"":[""b"","""","""","""","""","""",""""]}]}", data);
		return data;
	}

	[Fact]
	public void JumpsByLabelForwardAndBackward()
	{
		var script = Script();
		script.Progress = 1;
		script.JumpByLabel("end");
		// "end" is at index 4; an unknown label leaves Progress where it was.
		Assert.Equal(4, script.Progress);
		script.JumpByLabel("top");
		Assert.Equal(0, script.Progress);
		script.JumpByLabel("nowhere");
		Assert.Equal(0, script.Progress);
	}

	[Fact]
	public void JumpsByIdAndChoiceAndSearches()
	{
		var script = Script();
		Assert.True(script.JumpById(15));
		// Id 15 is at index 5; an unknown id returns false.
		Assert.Equal(5, script.Progress);
		Assert.False(script.JumpById(99));
		script.JumpByChoiceNumber(2);
		Assert.Equal("sel_text", script.CurrentCommand.commandName);
		// Search starts at the given index, inclusive; with -1 it goes backward, so from 4 it
		// finds the message at 1.
		Assert.Equal(0, script.Search(0, "label"));
		Assert.Equal(4, script.Search(1, "label"));
		Assert.Equal(1, script.Search(4, "message", -1));
		// Index 6 is past the end and gives null.
		Assert.Null(script.Get(6));
	}
}
