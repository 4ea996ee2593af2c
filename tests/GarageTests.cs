using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class GarageTests
{
    readonly ITestOutputHelper o;
    public GarageTests(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Smoke()
    {
        GarageScene.Open();
        foreach (var e in Host.Errors) o.WriteLine(e.ToString());
        Assert.Empty(Host.Errors);
    }
}
