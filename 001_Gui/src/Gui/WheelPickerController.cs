namespace Gui
{
	public interface WheelPickerController
	{
		/// <summary>
		/// Called when the selected index of the given picker changes.
		/// </summary>
		void HandleIndexChange(WheelPickerWidget wheelPicker, int index);
		
		// We need it to relay assigning index to a particular menu.
		string MakeIndexLabel(WheelPickerWidget wheelPicker, int index);
	}
}
