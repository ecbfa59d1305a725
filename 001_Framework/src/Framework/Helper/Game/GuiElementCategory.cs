/// Define the gui element categories.
public enum GuiElementCategory : int
{
	/// Element without text.
	NoText=0,
	
	/// Element with text.
	Text=1,
} ;
