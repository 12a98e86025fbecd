/*
 * Base hint form that stacks widgets vertically as lines. Text, images, spacers and arbitrary
 * widgets are appended through addLine, and _fitInternal lays them out. The layout makes every
 * text line as wide as the widest line, within the width limit, and places the lines top to
 * bottom. setText re-runs that layout after every text change, so each added text re-measures all
 * lines. Subclasses adjust _widthLimit or call SetWidthLimit to allow wider hints.
 */
using Common;
using System;
using UnityEngine;
using Logic;

namespace Gui
{
    public class CommonHintForm : HintForm
    {
        private const int WIDTH_LIMIT = 600;

        /// <summary>
        /// The maximum width text lines may use when measured. It starts at 600, and derived forms
        /// raise or lower it.
        /// </summary>
        protected int _widthLimit;

        public CommonHintForm()
        {
            _widthLimit = WIDTH_LIMIT;
        }

        override protected void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            // The base hierarchy must be built before the "Hint/SimpleHintForm" prototype is
            // applied to it.
            ApplyProto("Hint/SimpleHintForm");
        }

        public void SetWidthLimit(int width)
        {
            _widthLimit = width;
            // The new limit only matters at the next layout, so the view is invalidated.
            InvalidateView();
        }

        public virtual int GetWidthLimit()
        {
            return _widthLimit;
        }

        /// <summary>
        /// Lays out in two passes. The first measures each text line against GetWidthLimit(), and
        /// each other widget by its own size, to find the widest line. The second stretches every
        /// text line to that width, takes its wrapped height, and stacks all lines from y = 0. For
        /// example, text lines needing 320 and 450 under a 600 limit give width 450, and the
        /// shorter one is laid out at 450.
        /// </summary>
        override protected void _fitInternal()
        {
            // evaluating content width
            float width = 0;
            foreach (Widget w in _lines)
            {
                Geom2d.Size size = Geom2d.Size.Empty;
                if (w is TextWidget)
                {
                    TextWidget text = w as TextWidget;
                    size = text.GetActualSize(GetWidthLimit());
                }
                else
                {
                    size = w.Size;
                }
                width = Math.Max(width, size.width);
            }

            // updating sizes
            float yOffset = 0;
            foreach (Widget w in _lines)
            {
                Geom2d.Size size = Geom2d.Size.Empty;
                if (w is TextWidget)
                {
                    TextWidget text = w as TextWidget;
                    size = text.GetActualSize(width);
                    text.Width = width;
                    text.Height = size.height;
                }
                else
                {
                    size = w.Size;
                }
                // The running offset is the sum of all earlier line heights, so spacers add their
                // height as a gap.
                w.Y = yOffset;
                yOffset += size.height;
            }

            // The content area ends up as wide as the widest line and as tall as the stacked
            // lines.
            _contentWidget.Width = width;
            _contentWidget.Height = yOffset;

            base._fitInternal();
        }

        public TextWidget addText(string text, Graphics.HorzAlign textHorzAlign = Graphics.HorzAlign.Left)
        {
            return addText(text, textHorzAlign, Color.black, 12, false, 0);
        }            

        public TextWidget addText(string text, Graphics.HorzAlign textHorzAlign, Color color, int fontSize = 12, bool bold = false)
        {
            return addText(text, textHorzAlign, color, fontSize, bold, 0);
        }

        public TextWidget addText(string text, Graphics.HorzAlign textHorzAlign, Color color, int fontSize, bool bold, int lineSpacing)
        {
            // The widget is added as a line before its text is set, so the layout that setText
            // runs already includes it.
            TextWidget textWidget = Widget.Spawn<TextWidget>();
            addLine(textWidget);

            setText(textWidget, text, textHorzAlign, color, fontSize, bold, lineSpacing);

            return textWidget;
        }

        /// <summary>
        /// Applies the text parameters, then immediately re-runs the layout for all lines.
        /// </summary>
        public void setText(TextWidget textWidget, string text, Graphics.HorzAlign textHorzAlign, Color color, int fontSize = 12, bool bold = false, int lineSpacing = 0)
        {
            this._setTextParams(textWidget, text, textHorzAlign, color, fontSize, bold, lineSpacing);
            this._fitInternal();
        }

        protected void _setTextParams(TextWidget textWidget, string text, Graphics.HorzAlign textHorzAlign, Color color, int fontSize, bool bold, int lineSpacing)
        {
            // A null widget is ignored, so nothing is changed.
            if (textWidget == null)
                return;


            textWidget.TextColor = color;
            textWidget.TextHorzAlign = textHorzAlign;
            textWidget.FontId = _getFontName(fontSize, bold);
            textWidget.LineSpacing = lineSpacing;
            textWidget.Text = text;
        }

        protected static string _getFontName(int fontSize, bool bold)
        {
            // Builds a font id from size and weight. For example, 14 and bold gives
            // "tahoma_bold_14_smooth".
            return "tahoma_" + (bold ? "bold_" : "regular_") + fontSize + "_smooth";
        }

        public ImageWidget addImage(string image, WidgetHorzAnchor anchor)
        {
            ImageWidget imgWidget = Widget.Spawn<ImageWidget>();
            imgWidget.ImageId = image;
            imgWidget.HorzAnchor = anchor;
            addLine(imgWidget);
            return imgWidget;
        }

        public CommonHintForm addSpace(float height)
        {
            Widget spacer = null;
            return addSpace(height, out spacer);
        }

        /// <summary>
        /// Adds an empty widget of the given height as a gap and returns it through spacer. Both
        /// overloads return the form so calls can be chained.
        /// </summary>
        public CommonHintForm addSpace(float height, out Widget spacer)
        {
            spacer = Widget.Spawn<Widget>();
            spacer.Height = height;
            addLine(spacer);
            return this;
        }

        public CommonHintForm addWidget(Widget widget)
        {
            addLine(widget);
            return this;
        }
    }
}
