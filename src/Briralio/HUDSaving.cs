using System;
using UnityEngine;
using UnityEngine.UI;
namespace Briralio
{
	//HUDSaving turns on the saving icon for a short time after saving.
	public class HUDSaving : PersistentSingleton<HUDSaving>
	{
		//Have to loop the hue manually
		private Vector4 hsva;
		
		private float timer;
		
		[SerializeField] Image image;
		private Material materialInstance;
		
		private const string HSVA_ADJUST = "_HSVAAdjust";
		private const float MINIMUM_DURATION = 1f;
		private const float HSVA_SPEED = .5f;
		
		protected override void Enable()
		{
			image.enabled = true;
		}

		protected override void Disable()
		{
			image.enabled = false;
		}

		protected override void AwakeSetup()
		{
			base.AwakeSetup();
			
			//Get the material instance
			materialInstance = Instantiate(image.material);
			// The icon gets its own material copy, so setting the hue does not change other images
			// that share the material.
			image.material = materialInstance;
			
			// Every save resets the timer, so back-to-back saves keep the icon shown.
			SerializationProvider.OnSerializeGlobal += SerializationProvider_OnSerializeGlobal;
		}
		
		protected override void Destroy()
		{
			SerializationProvider.OnSerializeGlobal -= SerializationProvider_OnSerializeGlobal;
		}

		private void SerializationProvider_OnSerializeGlobal(object sender, EventArgs e)
		{
			//set a timer to turn off the component
			timer = MINIMUM_DURATION;
			
			//turn on the component
			enabled = true;
		}

		private void Update()
		{
			//Update the HSVA, adding it manually because the hue saturate part is kind of funky
			float deltaTime = Time.unscaledDeltaTime * HSVA_SPEED;
			// Unscaled time keeps the hue cycling and the countdown running while the game's time
			// scale is 0.
			hsva.x += deltaTime;
			
			//Setting the vector sets it on the material. Should be its own instance.
			image.material.SetVector(HSVA_ADJUST, hsva);

			// The countdown uses the hue step, which is already halved by HSVA_SPEED, so
			// MINIMUM_DURATION of 1 keeps the icon visible about 2 real seconds.
			if(timer <= 0){
				enabled = false;
			}else{
				//Count down
				timer -= deltaTime;
			}
		}

		public HUDSaving()
		{
		}
	}
}
