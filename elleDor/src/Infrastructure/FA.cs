namespace Infrastructure
{
    /// <summary>
    /// Font Awesome glyphs, shown with FontFamily "FASolid".
    /// </summary>
    public static class FA
    {
        public const string Trash = "\uf1f8";
    }
}
