/// <summary>
/// Open parameters holding a user profile (null by default) and a UserProfileMenu.Source value.
/// </summary>
public class UserProfileMenuParams : Window2Params
{
    public UserProfile userProfile = null;
    public UserProfileMenu.Source source;
}
