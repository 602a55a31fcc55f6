// Stand-in for PlayFab's PlayFab.ClientModels: the requests and results the game uses, as plain data.
using System.Collections.Generic;

namespace PlayFab.ClientModels;

public class LoginWithPlayFabRequest {
    public string Username, Password, TitleId;
}

/// <summary>
/// Empty here; the real result carries the session ticket and player id.
/// </summary>
public class LoginResult { }

public class RegisterPlayFabUserRequest {
    public string Username, Email, Password;
}

public class RegisterPlayFabUserResult {
    public string Username;
}

public class UpdateUserTitleDisplayNameRequest {
    public string DisplayName;
}

public class UpdateUserTitleDisplayNameResult { }

public class GetUserDataRequest {
    // null: every key.
    public List<string> Keys;
}

public class GetUserDataResult {
    public Dictionary<string, UserDataRecord> Data;
}

public class UserDataRecord {
    public string Value;
}

public class UpdateUserDataRequest {
    public Dictionary<string, string> Data;
}

public class UpdateUserDataResult { }

public class GetUserInventoryRequest { }

public class GetUserInventoryResult {
    public List<ItemInstance> Inventory;
}

public class ItemInstance { }
