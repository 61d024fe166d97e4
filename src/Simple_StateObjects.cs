/*
 * Plain holders that bundle named delegates for simple state handling, plus dictionaries keyed by
 * string for looking them up. The records carry no logic of their own. They only group the
 * delegates, and for actions and queries a type value.
 */
using System.Collections.Generic;

public class SimpleStateCaller {
	public Simple_Delegate_Query enterQuery;
	public Simple_Delegate_Query exitQuery;
	public Simple_Delegate_Execute execute;
	public Simple_Delegate_Enter enter;
	public Simple_Delegate_Exit exit;
}

public class SimpleStateAction {
	public SimpleStateActionType actionType;
	
	public Simple_Delegate_Action action;
	public Simple_Delegate_RegisterVars registerVars;
	public Simple_Delegate_UI UI;
}

public class SimpleStateQuery {
	public SimpleStateQueryType queryType;
	
	public Simple_Delegate_Query query;
	public Simple_Delegate_RegisterVars registerVars;
	public Simple_Delegate_UI UI;
}

/// <summary>
/// Named subclasses fix the key and value types; the empty constructors add nothing to Dictionary's
/// default.
/// </summary>
public class SimpleStateCallerDictionary : Dictionary<string, SimpleStateCaller> { 
	public SimpleStateCallerDictionary() {
	
	}
}

public class SimpleStateActionDictionary : Dictionary<string, SimpleStateAction> {
	public SimpleStateActionDictionary() {
		
	}
}

	public class SimpleStateQueryDictionary : Dictionary<string, SimpleStateQuery> { 
		public SimpleStateQueryDictionary() {
		
		}
	}
