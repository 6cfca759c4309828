namespace __XamlGeneratedCode__ {
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Resources\\Styles\\Styles.xaml")]
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class __Type3FFA16FE7629B5B5 : global::Microsoft.Maui.Controls.ResourceDictionary {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        public __Type3FFA16FE7629B5B5() {
            // Fills this dictionary from Resources/Styles/Styles.xaml; without this call it stays
            // empty and pages get no shared styles.
            this.InitializeComponent();
        }
    }
}
