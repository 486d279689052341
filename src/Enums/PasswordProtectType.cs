namespace PDFConverter.Enums
{
    /// <summary>
    /// PDF密码保护类型
    /// </summary>
    public enum PasswordProtectType
    {
        /// <summary>无密码</summary>
        None,
        /// <summary>打开密码: the file cannot be read without it</summary>
        User,
        /// <summary>所有权(编辑)密码: the file opens without a password but is restricted</summary>
        Owner,
    }
}
