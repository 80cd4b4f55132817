/*
 * Feeds typed lines to a loaded match and checks each reply; the assembly attribute stops any two
 * tests from running at once.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void TypedKeysPlayTheChosenCharacterAndTheStatusShowsTheirEffect()
    {
        Match.Load(0);

        Assert.Contains("hand pistol", Match.Line("Alpha1"));
        Assert.Contains("ammo 11 / ", Match.Line("Mouse0"));
        Assert.StartsWith("can't read", Match.Line("Mouse0 soon"));
    }
}
