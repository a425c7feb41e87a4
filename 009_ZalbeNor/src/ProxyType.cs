/*
 * Names three proxy choices: NoProxy, IeSetting, or a user-supplied setting.
 */
namespace ZalbeNor
{
    public enum ProxyType
    {
        NoProxy, IeSetting, UserSetting
    }
}
