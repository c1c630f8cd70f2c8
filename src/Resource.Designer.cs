namespace PRILAVIO {
    using System;
    
    
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // mediante uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PRILAVIO.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static byte[] prg_default {
            get {
                object obj = ResourceManager.GetObject("prg_default", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a &lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-16&quot;?&gt;
        ///&lt;ArrayOfProgrOptionsSW xmlns:xsi=&quot;http://www.w3.org/2001/XMLSchema-instance&quot; xmlns:xsd=&quot;http://www.w3.org/2001/XMLSchema&quot;&gt;
        ///  &lt;ProgrOptionsSW&gt;
        ///    &lt;ID&gt;0&lt;/ID&gt;
        ///    &lt;TagGruppo&gt;F0001&lt;/TagGruppo&gt;
        ///    &lt;TagOpzione&gt;0044&lt;/TagOpzione&gt;
        ///    &lt;DefaultValue&gt;2&lt;/DefaultValue&gt;
        ///    &lt;Range&gt;0..0&lt;/Range&gt;
        ///  &lt;/ProgrOptionsSW&gt;
        ///  &lt;ProgrOptionsSW&gt;
        ///    &lt;ID&gt;1&lt;/ID&gt;
        ///    &lt;TagGruppo&gt;F0001&lt;/TagGruppo&gt;
        ///    &lt;TagOpzione&gt;0045&lt;/TagOpzione&gt;
        ///    &lt;DefaultValue&gt;2&lt;/DefaultValue&gt;
        ///    &lt;Range&gt;0..0&lt;/Range&gt;
        ///  &lt;/ProgrOptionsSW&gt;
        ///  &lt;ProgrOptionsSW&gt;
        ///    &lt;ID&gt;2&lt;/ID&gt;
        ///    &lt;TagGruppo&gt;F0001&lt;/TagGruppo&gt;
        ///    &lt;TagOpzione&gt;0046&lt;/TagOpzione&gt;
        ///    &lt;DefaultValue&gt;2&lt;/DefaultValue&gt;
        ///    &lt;Range&gt;0..0&lt;/Range&gt;
        ///  &lt;/ProgrOptionsSW&gt;
        ///  &lt;ProgrOptionsSW&gt;
        ///    &lt;ID&gt;3&lt;/ID&gt;
        ///    &lt;TagGruppo&gt;F0001&lt;/TagGruppo&gt;
        ///    &lt;TagOpzione&gt;0047&lt;/TagOpzione&gt;
        ///    &lt;De [il resto della stringa viene troncato]&quot;;.
        /// </summary>
        internal static string ProgrOptionsMapping {
            get {
                return ResourceManager.GetString("ProgrOptionsMapping", resourceCulture);
            }
        }
    }
}
