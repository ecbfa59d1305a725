/// <summary>
/// Numeric identifiers for account-change labels, placeholders and popups. The values run
/// consecutively from 1003001 to 1003015, so a new entry that reuses a number would collide with an
/// existing one.
/// </summary>
public enum GUITexts
{
    ChangeUsernameHeadline = 1003001,
    ChangeUserNameLabel = 1003002,
    ChangeUserNamePlaceholder = 1003003,
    ChangeEmailHeadline = 1003004,
    ChangeEmailLabel = 1003005,
    EmailPlaceholder = 1003006,
    ChangePasswordHeadline = 1003007,
    ChangePasswordLabelA = 1003008,
    ChangePasswordLabelB = 1003009,
    PopupChangeLoginHeadline = 1003010,
    PopupChangeLoginMessage = 1003011,
    PopupChangeUsernameHeadline = 1003012,
    PopupChangeUsernameMessage = 1003013,
    PopupInvalidWordsHeadline = 1003014,
    PopupInvalidWordsMessage = 1003015
}
