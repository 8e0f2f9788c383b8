namespace Common.ODX
{
    /// <summary>
    /// Base for turning lists of parsed ODX nodes into text and back; each subclass chooses its own
    /// layout.
    /// </summary>
    public abstract class TODXEncoder : TSuper
    {
        /// <summary>
        /// Encode en chaine de caractere odx un liste d'objets typique
        /// </summary>
        public abstract string Encode(Generic.TList<TODXNodeObject> list);


        /// <summary>
        /// Decode une liste d'objets typiques odx
        /// </summary>
        public abstract Generic.TList<TODXNodeObject> Decode(string str);

        public TODXEncoder()
        {
        }
    }
}
