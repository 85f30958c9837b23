using Vulcan;
using Vulcan.Internal;
using Vulcan.VO;

/// <summary>
/// Layout of InputDialog: a prompt, the edit field, OK and Cancel.
/// </summary>
public class _InputDialog : DialogWindow
{
    protected FixedText oDCSC_InputText;
    protected SingleLineEdit oDCInputText;
    protected PushButton oCCOKButton;
    protected PushButton oCCCancelButton;

    public _InputDialog() : base(null, "Input", 300, 110)
    {
        oDCSC_InputText = new FixedText(this, SymbolTable.SC_INPUTTEXT, 10, 10, 280, 20, "Folder:");
        oDCInputText = new SingleLineEdit(this, SymbolTable.INPUTTEXT, 10, 35, 280, 22);
        oCCOKButton = new PushButton(this, SymbolTable.OKBUTTON, 110, 72, 85, 28, "OK");
        oCCCancelButton = new PushButton(this, SymbolTable.CANCELBUTTON, 205, 72, 85, 28, "Cancel");
    }

    /// <summary>User cancelled: the dialog closes with result 0.</summary>
    [ClipperCallingConvention(new string[] { })]
    public virtual __Usual CancelButton(params __Usual[] __args)
    {
        this.EndDialog(0);
        return default(__Usual);
    }
}

/// <summary>
/// Layout of NewDirDialog: a label, the edit field for the name, OK and Cancel.
/// </summary>
public class _NewDirDialog : DialogWindow
{
    protected FixedText oDCFixedText1;
    protected SingleLineEdit oDCNewDir;
    protected PushButton oCCOKButton;
    protected PushButton oCCCancelButton;

    public _NewDirDialog(DialogWindow oOwner) : base(oOwner, "New folder", 300, 110)
    {
        oDCFixedText1 = new FixedText(this, SymbolTable.FIXEDTEXT1, 10, 10, 280, 20, "Name of the new folder:");
        oDCNewDir = new SingleLineEdit(this, SymbolTable.NEWDIR, 10, 35, 280, 22);
        oCCOKButton = new PushButton(this, SymbolTable.OKBUTTON, 110, 72, 85, 28, "OK");
        oCCCancelButton = new PushButton(this, SymbolTable.CANCELBUTTON, 205, 72, 85, 28, "Cancel");
    }

    /// <summary>User cancelled: the dialog closes with result 0.</summary>
    [ClipperCallingConvention(new string[] { })]
    public virtual __Usual CancelButton(params __Usual[] __args)
    {
        this.EndDialog(0);
        return default(__Usual);
    }
}
