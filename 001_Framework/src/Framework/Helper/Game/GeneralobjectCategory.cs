/// Define the general object categories.
public enum GeneralobjectCategory : int
{
	/// Object is a component.
	Component=0,
	
	/// Object is ammo.
	Ammo=1,
	
	/// Object is a buff.
	Buff=2,
	
	/// Object is a vanity item.
	VanityItem=3,
	COMPONENT = Component,
	Part = Component,
	CCCEditableComponent = Component,
	CCC_GENERALOBJECT_COMPONENT = Component,
	CastleParts = Component,
	/// <summary>
	/// Fortress and CastleParts alias Component (0). No alias is given for Ammo (1).
	/// </summary>
	Fortress = Component,
	BUFF = Buff,
	CCC_GENERALOBJECT_BUFF = Buff,
	CCC_GENERALOBJECT_VANITY = VanityItem,
} ;
