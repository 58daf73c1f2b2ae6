using MelveRo.OctaneRender.RhinoPlugin;
using Xunit;

namespace OctaneRenderForRhino.Tests
{
    public class PanelTests
    {
        [Fact]
        public void PanelOpensOnceAndSaysSoWhenAlreadyVisible()
        {
            Host.Reset();
            Assert.True(Host.Run("OctaneRenderForRhino"));
            Assert.True(Host.Ui(() => UiManager.GetSetupForm() != null && UiManager.GetSetupForm().Visible));
            Host.Run("OctaneRenderForRhino");
            Assert.Contains("The OctaneRender for Rhino panel is already visible.", Host.Messages);
        }
    }
}
