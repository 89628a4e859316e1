/// <summary>
/// 文本编号（Data/Config/text_cn 中的 ID），供 GameData.GetText 使用
/// </summary>
public static class TextConfigID
{
    /// <summary>
    /// The numbers must match the IDs in the text table, since GameData.GetText looks texts up by
    /// them; renaming a constant changes nothing at run time.
    /// </summary>
    public const int Can_GoPay = 10410;
    public const int Can_GoShare = 10411;
    public const int Can_TimeExpire = 10412;
    public const int GameInvok_Txt_CL = 10413;
    public const int GameInvok_Txt_LX = 10414;
    public const int GameInvok_Txt_QD = 10415;
    public const int GameInvok_Txt_SFC = 10416;
    public const int GameInvok_Txt_SFTC = 10417;
    public const int GameInvok_Txt_TCYX = 10418;
    public const int Mune_AlreadyExpireTitle = 10419;
    public const int Mune_GoBuy = 10420;
    public const int Mune_Txt_AlreadyExpire = 10421;
    public const int Mune_Txt_PayFail = 10422;
    public const int Mune_Txt_PaySucces = 10423;
    public const int Mune_Txt_QWE = 10424;
    public const int Mune_Txt_Sb = 10425;
    public const int Mune_Txt_SbF = 10426;
    public const int ShopItem_Txt_RX = 10427;
    public const int ShopItem_Txt_SYTS = 10428;
    public const int ShopItem_Txt_YJS = 10429;
    public const int ShopItem_Txt_ZS = 10430;
}
