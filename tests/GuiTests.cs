using Xunit;

// A progress bar is fed counts (loading steps, training gains); the count is kept within 0..max
// before it becomes the fill, so an overshoot shows full and a negative count shows empty.
public class ProgressWidgetTests
{
	[Fact]
	public void CountsAreClampedToTheBarBeforeFilling()
	{
		var bar = new Gui.ProgressWidget();

		bar.setValues(3, 4);
		Assert.Equal(0.75f, bar.Value);
		bar.setValues(7, 4);
		Assert.Equal(1f, bar.Value);
		bar.setValues(-2, 4);
		Assert.Equal(0f, bar.Value);
	}
}
