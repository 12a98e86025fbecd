/*
 * Builds a form background whose layout prototype is picked from dot-separated tokens in Hint, and
 * shows an optional coloured header strip. _ConstructHierarchy reads the tokens once and may
 * preset the header colour. Later changes go through headerColor, which asks for a redraw.
 * OnUpdateView turns that redraw into the header image's visibility and image id.
 */
using System;
using Logic;

namespace Gui
{
	[TypeName("FormBackground")]
	public sealed class FormBackgroundImage : AnchorWidget
	{
		#region Enums
		public enum FormHeaderColor
		{
			None,
			Red,
			Green,
			Blue,
			Yellow
		};
		#endregion

		#region Fields
		[BindWidget("image_header_bg")] private ImageWidget _header_bg_image;
		private FormHeaderColor _headerColor = FormHeaderColor.None;
		#endregion

		#region Properties
		public FormHeaderColor headerColor
		{
			get
			{
				return _headerColor;
			}
			set
			{
				// Only a real change invalidates the view, so assigning the current colour costs
				// no redraw.
				if (_headerColor != value)
				{
					_headerColor = value;
					InvalidateView();
				}
			}
		}
		#endregion

		#region Widget methods
		/// <summary>
		/// Вызывается для создания иерархии виджетов, которыми управляет данный виджет.
		/// </summary>
		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			bool contain_bottom = false;
			bool contain_simple = false;

			// Hint имеет строку вида "bottom.red", части разделены точкой
			if (!string.IsNullOrEmpty(Hint))
			{
				string[] parts = Hint.Split(new[] { '.' });

				foreach (string s in parts)
				{
					// Tokens match case-insensitively and unknown ones are ignored; when several
					// colour tokens appear, the last one wins.
					switch (s.ToLower())
					{
						case "bottom":
							contain_bottom = true;
							break;
						case "simple":
							contain_simple = true;
							break;
						case "red":
							// Writes the field rather than the property, so no InvalidateView is
							// requested while the hierarchy is being built.
							this._headerColor = FormHeaderColor.Red;
							break;
						case "green":
							this._headerColor = FormHeaderColor.Green;
							break;
						case "blue":
							this._headerColor = FormHeaderColor.Blue;
							break;
						case "yellow":
							this._headerColor = FormHeaderColor.Yellow;
							break;
					}
				}
			}

			// Simple always comes before Bottom whatever the token order: "bottom.simple.red"
			// yields FormBackground/FormBackgroundSimpleBottomWidget, and a null or empty Hint
			// yields FormBackground/FormBackgroundWidget.
			string form_prototype = "FormBackground";
			if (contain_simple)
			{
				form_prototype += "Simple";
			}
			if (contain_bottom)
			{
				form_prototype += "Bottom";
			}
			form_prototype += "Widget";

			ApplyProto("FormBackground/" + form_prototype);
		}


		/// <summary>
		/// Обновляет внешний вид фона формы, обновляя заголовок. Данный метод не обновляет содержимое формы.
		/// </summary>
		public override void OnUpdateView()
		{
			if (_header_bg_image != null)
			{
				// With None the image is hidden and its ImageId is left as it was, since the
				// switch has no None case.
				_header_bg_image.Visible = _headerColor != FormHeaderColor.None;

				switch (_headerColor)
				{
					case FormHeaderColor.Red:
						_header_bg_image.ImageId = "window_header_red";
						break;

					case FormHeaderColor.Green:
						_header_bg_image.ImageId = "window_header_green";
						break;

					case FormHeaderColor.Blue:
						_header_bg_image.ImageId = "window_header_blue";
						break;

					case FormHeaderColor.Yellow:
						_header_bg_image.ImageId = "window_header_yellow";
						break;
				}
			}
			base.OnUpdateView();
		}
		#endregion
	}
}
