namespace ITallaVo.Model.Managers
{
    /// <summary>
    /// URI pack des images que l'exécutable TallaVo porte en ressources WPF (src/Images).
    /// </summary>
    public static class ImagesManager
    {
        public static string IMG_COMPTE = "pack://application:,,,/TallaVo;component/src/Images/compte.png";
        public static string IMG_PACTOLE = "pack://application:,,,/TallaVo;component/src/Images/pactole.png";
        public static string IMG_PLAQUE = "pack://application:,,,/TallaVo;component/src/Images/plaque.png";
        public static string IMG_PROFIT = "pack://application:,,,/TallaVo;component/src/Images/profit.png";
    }
}
