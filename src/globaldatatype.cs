/*
 * Holds state shared across forms: a language string, a DateTime, and StringheGlobali, whose two
 * ArrayLists the forms pass to StringheFunct.CercaStringa for captions.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace PRILAVIO
{
    public class globaldatatype
    {
        public String LinguaCorrente; 
        public DateTime RegInim;
        public StringheGlobaliType StringheGlobali;

        public struct TipoCentrale
        { 
            public String nome;
            public String[] modello;
        } 

        /// <summary>
        /// A new instance always has StringheGlobali and both of its lists non-null and empty.
        /// </summary>
        public globaldatatype()
		{
            StringheGlobali = new StringheGlobaliType();
		}

		public class StringheGlobaliType
		{
            public ArrayList stringhelingua;
            public ArrayList stringhelinguaInd;

            public StringheGlobaliType()
			{
                stringhelingua = new ArrayList();
                stringhelinguaInd = new ArrayList();
			}
		}
    }
}
