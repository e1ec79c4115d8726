using System;
using Assets.FenvilorLib.Unity3D.ResourcesHelpers;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public class CubeFace : MonoBehaviour
    {
        /// <summary>
        /// Меш, соответствующий грани.
        /// </summary>
        public MeshRenderer View;
        /// <summary>
        /// Имя грани.
        /// </summary>
        public String Name;		
        /// <summary>
        /// Суффикс грани.
        /// </summary>
        public String Sufix;
        /// <summary>
        /// Буква на текущей грани.
        /// </summary>
        public string Letter;
        /// <summary>
        /// Флаг, обозначающий, что грань пустая.
        /// </summary>
        public bool IsEmpty;
        /// <summary>
        /// Флаг, обозначающий, что грань открыта.
        /// </summary>
        public bool IsUnlocked;

        /// <summary>
        /// Пустая текстура, загружаемая в меш граник, без заранее установленной буквы.
        /// </summary>
        private Texture2D ClearTexture;
        /// <summary>
        /// Загрузанная в меш грани текстура.
        /// </summary>
        private Texture2D LoadedTexture;
        
        #region Lifecycle

        /// <summary>
        /// ClearTexture is never released by this component. Only LoadedTexture is unloaded.
        /// </summary>
        private void Awake()
        {
            ClearTexture = Resources.Load<Texture2D>(@"Images/LearnSounds/Cube/cube_bg");
        }

        /// <summary>
        /// The material still refers to the unloaded texture until the next UpdateForeground or
        /// ClearForeground.
        /// </summary>
        private void OnDisable()
        {
            ResourcesWrapper.UnloadAsset(LoadedTexture);
        }

        #endregion

        /// <summary>
        /// Метод, устанавливающий вид грани к оригинальному состоянию.
        /// </summary>
        /// <param name="letter">Буква, которое будет отображаться на грани.</param>
        /// <param name="nameFormat">Формат имени грани.</param>
        /// <param name="folderForegrounds">Папка, в которой содержатся текстуры граней.</param>
        public void SetForeground(string letter, string nameFormat, string folderForegrounds)
        {
            Letter = letter;
            IsEmpty = false;

            // Argument 0 is the letter and argument 1 is Sufix; for example "{0}_{1}" with "a" and
            // "x" gives "a_x".
            UpdateForeground(folderForegrounds, string.Format(nameFormat, letter, Sufix));	
        }

        /// <summary>
        /// Метод, обновлющий текстуру грани.
        /// </summary>
        /// <param name="folder">Папка, в которой нахоятся текстуры граней.</param>
        /// <param name="faceName">Имя грани.</param>
        public void UpdateForeground(String folder, String faceName)
        {
            Name = faceName;
            // Nothing is inserted between the two parts, so folder must end with a path separator.
            string path = folder + faceName;

            // The old texture is released before the new one is loaded, so each face holds at most
            // one.
            ResourcesWrapper.UnloadAsset(LoadedTexture);
            LoadedTexture = ResourcesWrapper.Load(path, TextureFormat.RGBA32, FilterMode.Bilinear) as Texture2D;
            // Accessing material gives this renderer its own copy, so other faces are not
            // affected.
            View.material.SetTexture("_Foreground", LoadedTexture);
        }

        /// <summary>
        /// Метод, обнуляющий текстуру грани.
        /// </summary>
        /// <param name="folderForegrounds">Папка, в которой содержатся текстуры граней.</param>
        /// <param name="nameFormat">Формат имени текстуры.</param>
        public void ClearForeground(string nameFormat, String folderForegrounds)
        {
            // The last loaded texture stays in memory until the next UpdateForeground or
            // OnDisable.
            Letter = null;
            Name = String.Format(nameFormat, "cube", "bg");
            IsEmpty = true;
            View.material.SetTexture("_Foreground", ClearTexture);
        }
    }
}
