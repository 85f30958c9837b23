using Vulcan;
using Vulcan.VO;
using Vulcan.Internal;
using RT = VulcanRTFuncs.Functions;
using Win32 = VulcanVOWin32APILibrary.Functions;

/// <summary>
/// The FileListView class
/// </summary>
public class FileListView : ListView
{
	private const int WM_KEYUP = 0x0101;
	private const uint VK_F5 = 0x74;
	private const ushort LVNI_SELECTED = 0x0002;
	private const ushort LVNI_BELOW = 0x0200;
	private const uint LVIS_SELECTED = 0x0002;

	protected __Symbol symColumnName;	//This is the symbol of the column
	protected bool fAscending;			// Sort sequnce
	protected int _nSelected;

	/// <summary>Creates the list on its owner window</summary>
	public FileListView(DialogWindow oOwner, __Symbol symName, int x, int y, int nWidth, int nHeight) : base(oOwner, symName, x, y, nWidth, nHeight)
	{
	}

	/// <summary>
	/// The ColumnName property of the ListView class
	/// </summary>
	public virtual __Usual ColumnName
	{
		set
		{
			__Usual newColumn = value;

			// Clicking the column already sorted flips the direction; a new column always starts
			// ascending.
			if (symColumnName == (__Symbol)newColumn)
			{
				fAscending = !fAscending;
			}
			else
			{
				symColumnName = (__Symbol)newColumn;
				fAscending = true;
			}

			// Sorting runs after the column and direction are set, because MySort and __Compare
			// read both fields.
			SortItems(SymbolTable.MYSORT);
		}
	}

	//This is the property which returns the index of the currently 
	//selected item, or returns 0 if there is no selected item
	/// <summary>
	/// The CurrentItemNo property of the ListView class
	/// </summary>
	public virtual __Usual CurrentItemNo
	{
		get
		{
			int nResult;
			ListViewItem oLVI;

			// Stays 0 when nothing is selected.
			nResult = 0;

			oLVI = (ListViewItem)__Usual.ToObject(GetSelectedItem());

			if (oLVI != null)
			{
				nResult = oLVI.ItemIndex;
			}

			return (__Usual)nResult;
		}
		set
		{
			__Usual nValue;

			nValue = value;

			// With no value given, the first item is selected.
			RT.Default(ref nValue, (__Usual)1);

			if (RT.IsNumeric(nValue))
			{
				SelectItem(nValue);
			}
		}
	}

	/// <summary>This method compares two values, and on a tie a second pair, honouring the sort direction</summary>
	[ClipperCallingConvention(new string[] { "x1", "x2", "y1", "y2" })]
	public virtual __Usual __Compare(params __Usual[] vulcan_args)
	{
		// Missing arguments stay NIL, so a call with only x1 and x2 never breaks a tie on the
		// second pair.
		__Usual x1 = default(__Usual);
		__Usual x2 = default(__Usual);
		__Usual y1 = default(__Usual);
		__Usual y2 = default(__Usual);

		if (vulcan_args != null && vulcan_args.Length != 0)
		{
			x1 = vulcan_args[0];
			if (vulcan_args.Length > 1)
			{
				x2 = vulcan_args[1];
				if (vulcan_args.Length > 2)
				{
					y1 = vulcan_args[2];
					if (vulcan_args.Length > 3)
					{
						y2 = vulcan_args[3];
					}
				}
			}
		}

		int nResult = 0;

		// Equal primary keys fall through to the secondary pair; if either secondary is NIL the
		// result stays 0.
		if (x1 == x2)
		{
			if (!RT.IsNil(y1) && !RT.IsNil(y2))
			{
				if (y1 < y2)
				{
					nResult = -1;
				}
				else if (y1 > y2)
				{
					nResult = 1;
				}
				else
				{
					nResult = 0;
				}
			}
		}
		else
		{
			// Any unequal primary pair that is not less-than counts as greater, so this branch
			// never yields 0.
			if (x1 < x2)
			{
				nResult = -1;
			}
			else
			{
				nResult = 1;
			}
		}

		// Direction is applied last, so a descending sort also reverses the tie-break order.
		if (!fAscending)
		{
			nResult *= -1;
		}

		return (__Usual)nResult;
	}

	/// <summary>This method adds a list view item for one file entry</summary>
	[ClipperCallingConvention(new string[] { "aFile", "lSelected" })]
	public virtual __Usual __NewItem(params __Usual[] vulcan_args)
	{
		__Usual aFile = default(__Usual);
		if (vulcan_args != null && vulcan_args.Length != 0)
		{
			aFile = vulcan_args[0];
		}

		// Each file entry is an array ordered as name, size, date, time, attributes.
		__Array aFileArray = (__Array)__Usual.ToObject(aFile);
		ListViewItem oLVI;
		string cTemp = "";
		cTemp = (string)aFileArray.__GetElement(0);

		oLVI = new ListViewItem();
		oLVI.SetText((__Usual)cTemp, (__Usual)SymbolTable.NAME);
		oLVI.SetValue((__Usual)cTemp, (__Usual)SymbolTable.NAME);

		// A numeric size is shown with thousands separators, for example 1234567 becomes
		// "1,234,567" after trimming.
		if (RT.IsNumeric(aFileArray.__GetElement(1)))
		{
			oLVI.SetText((__Usual)RT.AllTrim(RT.Transform(aFileArray.__GetElement(1), "999,999,999,999")), (__Usual)SymbolTable.SIZE);
		}
		else
		{
			oLVI.SetText((__Usual)RT.AsString(aFileArray.__GetElement(1)), (__Usual)SymbolTable.SIZE);
		}

		// A string size stores 0 as its value so that size sorting still compares numbers.
		if (RT.IsString(aFileArray.__GetElement(1)))
		{
			oLVI.SetValue((__Usual)0, (__Usual)SymbolTable.SIZE);
		}
		else
		{
			oLVI.SetValue(aFileArray.__GetElement(1), (__Usual)SymbolTable.SIZE);
		}

		oLVI.SetText((__Usual)RT.AsString(aFileArray.__GetElement(2)), (__Usual)SymbolTable.DATE);
		oLVI.SetValue(aFileArray.__GetElement(2), (__Usual)SymbolTable.DATE);

		oLVI.SetText(aFileArray.__GetElement(3), (__Usual)SymbolTable.TIME);
		oLVI.SetValue(aFileArray.__GetElement(3), (__Usual)SymbolTable.TIME);

		oLVI.SetText(aFileArray.__GetElement(4), (__Usual)SymbolTable.ATTR);
		oLVI.SetValue(aFileArray.__GetElement(4), (__Usual)SymbolTable.ATTR);

		this.AddItem(new __Usual(oLVI));

		return new __Usual(this);
	}

	[ClipperCallingConvention(new string[] { "oEvent" })]
	public override __Usual Dispatch(params __Usual[] vulcan_args)
	{
		__Usual oEvent = default(__Usual);
		if (vulcan_args != null && vulcan_args.Length != 0)
		{
			oEvent = vulcan_args[0];
		}

		// F5 is taken on key release; the refresh is only sent when the owner has a
		// refreshlistview method, and the event still goes on to the base class.
		if (RT.IVarGet(__Usual.ToObject(oEvent), "Message") == (__Usual)WM_KEYUP)
		{
			if ((uint)RT.IVarGet(__Usual.ToObject(oEvent), "wParam") == VK_F5)
			{
				if (RT.IsMethod(__Usual.ToObject(Owner), (string)SymbolTable.REFRESHLISTVIEW))
				{
					RT.Send(Owner, (__Usual)SymbolTable.REFRESHLISTVIEW, new __Usual(this));
				}
			}
		}
		return base.Dispatch(oEvent);
	}

	/// <summary>This method fills the list view with the entries of a directory array</summary>
	[ClipperCallingConvention(new string[] { "aDir" })]
	public virtual __Usual FillUsing(params __Usual[] vulcan_args)
	{
		__Usual aDir = default(__Usual);
		if (vulcan_args != null && vulcan_args.Length != 0)
		{
			aDir = vulcan_args[0];
		}

		__Array aDirArray = (__Array)__Usual.ToObject(aDir);
		uint nCount;

		// The old entries are cleared first, so an empty directory array leaves an empty list.
		this.DeleteAll();

		// The loop counts from 1 as the runtime array length does, and subtracts 1 for the
		// zero-based element access.
		for (nCount = 1; nCount <= RT.ALen(aDirArray); nCount++)
		{
			this.__NewItem(aDirArray.__GetElement((int)nCount - 1));
		}

		return default(__Usual);
	}

	/// <summary>This method returns the first selected item within the list view</summary>
	[ClipperCallingConvention(new string[] { })]
	public virtual unsafe __Usual FirstSelected(params __Usual[] vulcan_args)
	{
		int nRetVal;
		ushort nFlags;

		nFlags = LVNI_SELECTED;
		// Starting at -1 makes the native search begin before the first item, so item 0 can be
		// found.
		_nSelected = -1;
		nRetVal = Win32.ListView_GetNextItem(this.Handle(), _nSelected, nFlags);

		if (nRetVal == -1)
		{
			return default(__Usual);
		}
		else
		{
			// The found index is kept so NextSelected carries on searching after it.
			_nSelected = nRetVal;
			// The native index is zero-based and GetItemAttributes is passed it plus one.
			return this.GetItemAttributes((__Usual)(nRetVal + 1));
		}
	}

	[ClipperCallingConvention(new string[] { "oEvent" })]
	public override unsafe __Usual FocusChange(params __Usual[] vulcan_args)
	{
		__Usual oEvent = default(__Usual);
		if (vulcan_args != null && vulcan_args.Length != 0)
		{
			oEvent = vulcan_args[0];
		}

		// Only losing focus clears the selection; gaining focus passes straight to the base
		// class.
		if (!RT.IVarGet(__Usual.ToObject(oEvent), "GotFocus"))
		{
			// Index -1 takes every item, and a zero state clears the selected bit.
			Win32.ListView_SetItemState(this.Handle(), -1, 0, LVIS_SELECTED);
		}

		return base.FocusChange(oEvent);
	}

	/// <summary>The GetItemValue method of the ListView class</summary>
	[ClipperCallingConvention(new string[] { "nVal" })]
	public virtual __Usual GetItemValue(params __Usual[] vulcan_args)
	{
		string cValue = "";
		ListViewItem oLVI;

		// The value comes from the selected item, not from nVal; with no selection an empty string
		// is returned.
		oLVI = (ListViewItem)__Usual.ToObject(this.GetSelectedItem());

		if (oLVI != null)
		{
			cValue = (string)oLVI.GetValue((__Usual)SymbolTable.NAME);
		}

		return (__Usual)cValue;
	}

	/// <summary>This method finds all the items selected within the Listbox</summary>
	[ClipperCallingConvention(new string[] { })]
	public virtual __Usual GetSelectedItems(params __Usual[] vulcan_args)
	{
		__Array oArray = new __Array(new __Usual[0]);
		object oLVI;

		// FirstSelected resets _nSelected, so this walk always starts from the top even after an
		// earlier walk.
		oLVI = __Usual.ToObject(FirstSelected());
		while (oLVI != null)
		{
			RT.AAdd(oArray, new __Usual(oLVI));
			oLVI = __Usual.ToObject(NextSelected());
		}

		return (__Usual)oArray;
	}

	/// <summary>This method does the actual sorting for the ListView</summary>
	[ClipperCallingConvention(new string[] { "oLVI1", "oLVI2" })]
	public virtual __Usual MySort(params __Usual[] vulcan_args)
	{
		__Usual oLVI1 = default(__Usual);
		__Usual oLVI2 = default(__Usual);
		if (vulcan_args != null && vulcan_args.Length != 0)
		{
			oLVI1 = vulcan_args[0];
			if (vulcan_args.Length > 1)
			{
				oLVI2 = vulcan_args[1];
			}
		}

		__Usual x1;
		__Usual x2;
		__Usual y1;
		__Usual y2;

		int nResult = 0;

		// A column symbol not matched below leaves nResult at 0, so every pair compares equal.
		if (symColumnName == SymbolTable.NAME)	// First sort by name, THEN by size
		{
			x1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.NAME });
			x2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.NAME });
			y1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.SIZE });
			y2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.SIZE });
			nResult = (int)__Compare(x1, x2, y1, y2);
		}
		else if (symColumnName == SymbolTable.SIZE)	// Sort by size
		{
			x1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.SIZE });
			x2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.SIZE });
			nResult = (int)__Compare(x1, x2);
		}
		else if (symColumnName == SymbolTable.DATE)	// First sort by date, THEN by time
		{
			x1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.DATE });
			x2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.DATE });
			y1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.TIME });
			y2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.TIME });
			nResult = (int)__Compare(x1, x2, y1, y2);
		}
		else if (symColumnName == SymbolTable.TIME)	// First sort by time, THEN by date
		{
			y1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.DATE });
			y2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.DATE });
			x1 = RT.__InternalSend(oLVI1, "GetValue", new __Usual[] { (__Usual)SymbolTable.TIME });
			x2 = RT.__InternalSend(oLVI2, "GetValue", new __Usual[] { (__Usual)SymbolTable.TIME });
			nResult = (int)__Compare(x1, x2, y1, y2);
		}

		return (__Usual)nResult;
	}

	/// <summary>This method returns the next selected item within the list view</summary>
	[ClipperCallingConvention(new string[] { })]
	public virtual unsafe __Usual NextSelected(params __Usual[] vulcan_args)
	{
		int nRetVal;
		ushort nFlags;

		// LVNI_BELOW makes the search move on past _nSelected instead of finding the same item
		// again.
		nFlags = (ushort)(LVNI_SELECTED | LVNI_BELOW);

		nRetVal = Win32.ListView_GetNextItem(this.Handle(), _nSelected, nFlags);

		if (nRetVal == -1)
		{
			return default(__Usual);
		}
		else
		{
			_nSelected = nRetVal;
			return this.GetItemAttributes((__Usual)(nRetVal + 1));
		}
	}
}
