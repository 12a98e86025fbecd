/*
 * Lays out generic cells of widget type TW, each of which can carry a TD value, in a grid inside
 * the widget. updateRows derives the number of cells per line from the widget and cell sizes.
 * getCellPosition places a cell by its rank among the visible cells, so hidden cells leave no gap.
 * Filters decide visibility, and a change moves every cell to its new place with a tween. The
 * subclasses bind slot sizes and offsets from attributes.
 */
using System.Collections.Generic;
using Animations;
using Geom2d;
using Logic;
using UnityEngine;
using TweenEngine;

namespace Gui{
	
	public class SlotWidget<TW,TD>:Widget where TW:Widget,new(){
		public delegate bool FilterFunction(TW cell);
		protected float _cellDX;
		protected float _cellDY;
		protected float _cellH;
		protected float _cellW;
		protected int _rows;
		protected int _columns;
		protected int _columnsMax;
		protected bool _horizontal;
		protected bool _invert;
		
		protected List<TW> _cells = new List<TW>();
		protected Dictionary <TW,TD> _data = new Dictionary<TW, TD>();
		protected HashSet<FilterFunction> _cellFilters = new HashSet<FilterFunction>();
		
		public SlotWidget():base(){
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for a cell that has no data set yet, as Dictionary indexing
		/// does.
		/// </summary>
		public TD getData(TW cell){return _data[cell];}
		public virtual void setData(TW cell, TD data){_data[cell] = data;}
		
		public TW getSlot(int slotNum)
		{
			if (slotNum < 0 || slotNum >= _cells.Count) 
				return null;
			return _cells[slotNum];
		}
		public void setCellSize(float width, float height){
			_cellH = height;
			_cellW = width;
		}
		
		public void setInvert(bool invert){
			_invert = invert;
		}
		
		/// <summary>
		/// Trims cells from the end and appends new ones until the count matches, then recomputes
		/// the rows.
		/// </summary>
		public void resize(int newSize){
			if(_columns == 0)
				updateRows();	
			for(;newSize < _cells.Count; )
				removeCell(_cells.Count - 1);
			for(; newSize > _cells.Count; )
				addCell(_cells.Count);	
			updateRows();
		}
		
		public void removeCell(int index){
			if(index >= 0 && index < _cells.Count){
				TW cell = _cells[index];
				removeCell(cell);
			}
		}
		
		/// <summary>
		/// Also kills the cell's tweens and destroys the widget; the remaining cells are not
		/// repositioned here.
		/// </summary>
		public void removeCell(TW cell){
			if(cell != null){
				_cells.Remove(cell);
				_data.Remove(cell);
				TweenManagerAccessor.Manager().KillTarget(cell, 0);
				cell.Destroy();
			}
		}
		public TW addCell(){return addCell (-1);}
		/// <summary>
		/// Any index outside the list means the end. The cell is always appended to the list, and
		/// the index only picks the position, which is computed before the cell is added.
		/// </summary>
		public TW addCell(int index){
			if(_columns == 0)
				updateRows();		
			if(index < 0 || index >= _cells.Count)
				index = _cells.Count;
			TW cell = Spawn<TW>();
			cell.Position = getCellPosition(index);
			_cells.Add(cell);
			cell.AttachTo(this);
			return cell;
		}
		protected Vector getCellPosition(int index){
			Vector pos;
			pos = new Vector();
			int numRow;
			// Counts the visible cells before this index. With cells 0..2 where cell 1 is hidden,
			// index 3 gives 1 + 1 = 2. With 3 per line and vertical layout, that puts the cell at
			// x = 2 * (cellW + dx), y = 0. Index 0 gives -1 + 1 = 0.
			numRow = actual2visible(index-1);
			numRow += 1;
			if(!_horizontal){
				pos.x = numRow % _columns * (_cellW + _cellDX);
				pos.y = numRow / _columns * (_cellH + _cellDY);
			}
			else{
				pos.y = numRow % _columns * (_cellH + _cellDY);
				pos.x = numRow / _columns * (_cellW + _cellDX);
			}
			// Inversion mirrors the position across both axes, starting from the bottom-right
			// corner.
			if(_invert){
				pos.x = Width - pos.x - _cellW;
				pos.y = Height - pos.y - _cellH;
			}
			return pos;
		}
		
		/// <summary>
		/// Returns the zero-based rank of the last visible cell up to index, or -1 if none is
		/// visible.
		/// </summary>
		protected int actual2visible(int index){
			int idx = -1;
			float prevWidth = 0;
			float prevHeight = 0;
			for(int i = 0; i <= index; i++){
				TW w = _cells[i];
				if(w != null && w.Visible){
					idx++;
					if(prevWidth == 0)
						prevWidth = w.Width;
					else prevWidth += w.Width + _cellDX;
					if(prevHeight == 0)
						prevHeight = w.Height;
					else prevHeight += w.Height + _cellDY;
				}
			}
			return idx;
		}
	
		protected void updateRows(){
			int numVisible = -1;
			if(numVisible < 0){
				numVisible = 0;
				foreach(TW w in _cells)
					if(w != null && w.Visible)
						numVisible++;
			}
			// "_columns" means cells per line. Horizontally it is the number of cells stacked per
			// column, from the height. Vertically, width 300 with cellW 90 and dx 10 gives
			// round(310 / 100) = 3.
			if(_horizontal)
				_columns = (int)Mathf.Round((Height + _cellDY)/(_cellH + _cellDY));
			else
				_columns = (int)Mathf.Round((Width + _cellDX)/(_cellW + _cellDX));
			if(_columns < 1)
				_columns = 1;
			// A positive _columnsMax overrides the computed count, even when the result is larger.
			if(_columnsMax > 0)
				_columns = _columnsMax;
			if(numVisible == 0)
				_rows = 0;
			else{
				// Rounds up: 7 visible cells at 3 per line make 3 rows.
				_rows = numVisible / _columns;
				if(numVisible % _columns != 0)
					_rows++;
			}
		}
		
		public void addFilter(FilterFunction filterFunc){
			_cellFilters.Add(filterFunc);
			updateFilters();
		}
		/// <summary>
		/// A cell is visible only when every non-null filter accepts it. Cells are moved only when
		/// at least one visibility changed.
		/// </summary>
		public void updateFilters(){
			bool update = false;
			foreach(TW w in _cells){
				if(w != null){
					bool before = w.Visible;
					w.Visible = true;
					foreach(FilterFunction filter in _cellFilters){
						if(filter != null && !filter(w)){
							w.Visible = false;
							break;
						}
					}
					if(before != w.Visible)
						update = true;
					
				}
			}
			if(update)
				updateCellsVisibility();
		}
		
		public void updateCellsVisibility(){
			int num = 0;
			for(int i = 0; i < _cells.Count; i++){
				TW w = _cells[i];
				if(w.Visible)
					num++;
				Vector pos = getCellPosition(i);
				// Every cell is tweened, hidden ones too, to its computed position over 0.5.
				Tween.To(w, 0, 0.5f).Target(pos.x, pos.y).Start(TweenManagerAccessor.Manager());
			}
		}
	}
	
	/// <summary>
	/// Tweens only X, and new values are truncated to whole pixels.
	/// </summary>
	public class BattleItemsSlotAccessor:TweenAccessor<BattleItemsSlotWidget>{
		public BattleItemsSlotAccessor():base(){
		}
		public override int GetValues (BattleItemsSlotWidget target, int tweenType, float[] returnValues)
		{
			returnValues[0] = target.X;
			return 1;
		}
		
		public override void SetValues (BattleItemsSlotWidget target, int tweenType, float[] newValues)
		{
			target.X = (int)newValues[0];
		}
	}
	[TypeName("battle_items")]
	public class BattleItemsSlotWidget:SlotWidget<BattleItemWidget,Battle.BattleItem>{
		public BattleItemsSlotWidget():base(){
			Tween.RegisterAccessor(typeof(BattleItemsSlotWidget),new BattleItemsSlotAccessor());
		}
		[BindAttribute("slot_size")]
		Size slotSize{
			set{
				setCellSize(value.Width, value.Height);
			}
		}
		/// <summary>
		/// Sets the horizontal and vertical gaps between cells.
		/// </summary>
		[BindAttribute("slot_offset")]
		Size slotOffset{set{
				_cellDX = value.Width;
				_cellDY = value.Height;
			}
		}
		public override void setData (BattleItemWidget cell, Battle.BattleItem data)
		{
			// Besides storing the pairing, hands the item to the cell widget itself.
			base.setData (cell, data);
			cell.Item = data;
		}
		public void setHorsFlip(BattleItemWidget cell, bool flip){
			cell.HorzFlip = flip;
		}
	}
	[TypeName("battle_buffs")]
	public class BattleBuffsSlotWidget:SlotWidget<BattleBuffWidget,int>{
		[BindAttribute("slot_size")]
		Size slotSize{
			set{
				setCellSize(value.Width, value.Height);
			}
		}
	}
	[TypeName("battle_item_buffs")]
	public class BattleItemBuffsSlotWidget:SlotWidget<BattleItemBuffWidget,int>{
		[BindAttribute("slot_size")]
		Size slotSize{
			set{
				setCellSize(value.Width, value.Height);
			}
		}
	}
}
