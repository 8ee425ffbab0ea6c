/*
 * Animates a pair of TextMeshPro labels, a feat name and its score. The setters change text,
 * colour and the min/max ranges, and animationIntensity picks a point inside those ranges each
 * frame. PlayFeatWave and BulgeKill start endless coroutines, one per label. Each frame these
 * rebuild the text mesh, move every visible character's four vertices along a looping
 * AnimationCurve, and push the result to the canvas. A kill stops every coroutine, then fades the
 * labels and moves them upward before the GameObject is destroyed.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class FeatText : MonoBehaviour
{
	[Header("Animation Parameters")]
	public AnimationCurve waveAnimationCurve;
	public Vector2 waveAmplitudeModifierMinMax;
	public Vector2 waveCurveScaleMinMax;

	[Header("Bulge Parameters")]
	public AnimationCurve bulgeAnimationCurve;
	public Vector2 bulgeAmplitudeModifierMinMax;
	public Vector2 bulgeCurveScaleMinMax;

	public float timeScalar = 10f;
	/// <summary>
	/// Kept in 0 to 1 by SetAnimationIntensity; 0 picks the x of each min/max pair and 1 picks the
	/// y.
	/// </summary>
	private float animationIntensity = 0f;

	[Header("References")]
	public TextMeshProUGUI featNameDisplay;
	public TextMeshProUGUI featScoreDisplay;

	private void Awake()
	{
		featNameDisplay.ForceMeshUpdate();
		featScoreDisplay.ForceMeshUpdate();
	}

	public void SetFeatName(string name)
	{
		featNameDisplay.text = name;
	}

	public void SetFeatScore(string score)
	{
		featScoreDisplay.text = score;
	}

	public void SetFeatColor(Color color)
	{
		featNameDisplay.color = color;
		featScoreDisplay.color = color;

		// KillFeat calls this every frame, so the new colours are written into the vertex data and
		// the mesh is rebuilt straight away.
		featNameDisplay.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
		featScoreDisplay.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);

		featNameDisplay.ForceMeshUpdate();
		featScoreDisplay.ForceMeshUpdate();
	}

	/// <summary>
	/// In both coroutines this value divides loopCount inside the curve phase. A larger value makes
	/// the curve advance more slowly; it does not make it taller.
	/// </summary>
	public void SetCurveHeight(Vector2 minMax)
	{
		waveAmplitudeModifierMinMax = minMax;
		bulgeAmplitudeModifierMinMax = minMax;
	}

	/// <summary>
	/// This value multiplies the curve output, so it sets how far vertices move in mesh units.
	/// </summary>
	public void SetCurveScale(Vector2 minMax)
	{
		waveCurveScaleMinMax = minMax;
		bulgeCurveScaleMinMax = minMax;
	}

	public void SetAnimationIntensity(float intensity)
	{
		// Values outside the range are printed and ignored, and the previous intensity stays. Both
		// 0 and 1 are accepted.
		if (intensity > 1 || intensity < 0)
		{
			print("ERROR: Animation intensity must be between 0 and 1 (inclusive).");
			return;
		}

		animationIntensity = intensity;
	}

	public void Kill(float delay, float speed)
	{
		// Stops the wave and bulge loops and any pending DelayedKill or earlier fade, so only this
		// fade runs.
		StopAllCoroutines();
		StartCoroutine(KillFeat(delay, speed));
	}

	public void PlayFeatWave()
	{
		StartCoroutine(FeatWave(featNameDisplay, waveAnimationCurve));
		StartCoroutine(FeatWave(featScoreDisplay, waveAnimationCurve));
	}

	/// <summary>
	/// The bulge starts now. After startDelay seconds Kill stops it and fades over delay seconds at
	/// speed.
	/// </summary>
	public void BulgeKill(float startDelay, float delay, float speed)
	{
		StartCoroutine(FeatBulge(featNameDisplay, bulgeAnimationCurve));
		StartCoroutine(FeatBulge(featScoreDisplay, bulgeAnimationCurve));
		StartCoroutine(DelayedKill(startDelay, delay, speed));
	}

	private IEnumerator DelayedKill(float startDelay, float delay, float speed)
	{
		// Uses scaled time, so a timeScale of 0 holds the kill back.
		yield return new WaitForSeconds(startDelay);
		Kill(delay, speed);
	}

	private IEnumerator FeatWave(TextMeshProUGUI display, AnimationCurve curve)
	{
		// Loop wrapping lets the ever-growing phase keep repeating the curve's shape. It is set on
		// the serialized curve object itself.
		curve.preWrapMode = WrapMode.Loop;
		curve.postWrapMode = WrapMode.Loop;
		float loopCount = 0;

		while (true)
		{
			// Stops TextMeshPro drawing its own mesh. ForceMeshUpdate then regenerates unmodified
			// vertices each frame, so the offsets below never pile up across frames.
			display.renderMode = TextRenderFlags.DontRender;
			display.ForceMeshUpdate();
			var textInfo = display.textInfo;
			int characterCount = textInfo.characterCount;

			var newVertexPositions = textInfo.meshInfo[0].vertices;

			float amplitudeModifier = Mathf.Lerp(waveAmplitudeModifierMinMax.x, waveAmplitudeModifierMinMax.y, animationIntensity);
			float curveScale = Mathf.Lerp(waveCurveScaleMinMax.x, waveCurveScaleMinMax.y, animationIntensity);

			for (int i = 0; i < characterCount; i++)
			{
				if (!textInfo.characterInfo[i].isVisible)
				{
					continue;
				}

				int index = textInfo.characterInfo[i].vertexIndex;

				// gets a value between 0 and 1 based on which character is being determined and adds it to the current loopCount to make it cyclical
				float random = curve.Evaluate((float)i / characterCount + loopCount / amplitudeModifier) * curveScale;

				// applies the random value to all 4 vertices belonging to the character
				newVertexPositions[index].y += random;
				newVertexPositions[index + 1].y += random;
				newVertexPositions[index + 2].y += random;
				newVertexPositions[index + 3].y += random;
			}

			// Scaled delta time, so the wave freezes while timeScale is 0. With timeScalar 10 and
			// amplitudeModifier 5, the phase advances 2 per second.
			loopCount += Time.deltaTime * timeScalar;

			// The edited vertices and the current UVs are copied into the label's mesh and
			// submitted as its geometry.
			display.mesh.vertices = newVertexPositions;
			display.mesh.uv = display.textInfo.meshInfo[0].uvs0;
			display.mesh.uv2 = display.textInfo.meshInfo[0].uvs2;

			display.UpdateGeometry(display.mesh, 0);

			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator FeatBulge(TextMeshProUGUI display, AnimationCurve curve)
	{
		curve.preWrapMode = WrapMode.Loop;
		curve.postWrapMode = WrapMode.Loop;
		float loopCount = 0;

		while (true)
		{
			display.renderMode = TextRenderFlags.DontRender;
			display.ForceMeshUpdate();
			var textInfo = display.textInfo;
			int characterCount = textInfo.characterCount;

			var newVertexPositions = textInfo.meshInfo[0].vertices;

			float amplitudeModifier = Mathf.Lerp(bulgeAmplitudeModifierMinMax.x, bulgeAmplitudeModifierMinMax.y, animationIntensity);
			float curveScale = Mathf.Lerp(bulgeCurveScaleMinMax.x, bulgeCurveScaleMinMax.y, animationIntensity);

			for (int i = 0; i < characterCount; i++)
			{
				if (!textInfo.characterInfo[i].isVisible)
				{
					continue;
				}

				int index = textInfo.characterInfo[i].vertexIndex;

				float bulgeValue = curve.Evaluate((float)i / characterCount + loopCount / amplitudeModifier) * curveScale; // Adjust the scale factor for the convex effect

				// Get the midpoint between the vertices
				Vector3 midpoint = Vector3.Lerp(newVertexPositions[index], newVertexPositions[index + 2], 0.5f);

				// Adjust the vertex positions to perform a convex effect around the midpoint
				newVertexPositions[index] += bulgeValue * (newVertexPositions[index] - midpoint).normalized;
				newVertexPositions[index + 1] += bulgeValue * (newVertexPositions[index + 1] - midpoint).normalized;
				newVertexPositions[index + 2] += bulgeValue * (newVertexPositions[index + 2] - midpoint).normalized;
				newVertexPositions[index + 3] += bulgeValue * (newVertexPositions[index + 3] - midpoint).normalized;
			}

			loopCount += Time.deltaTime * timeScalar;

			display.mesh.vertices = newVertexPositions;
			display.mesh.uv = display.textInfo.meshInfo[0].uvs0;
			display.mesh.uv2 = display.textInfo.meshInfo[0].uvs2;

			display.UpdateGeometry(display.mesh, 0);

			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator KillFeat(float delay, float speed)
	{
		float currentDelay = delay;
		// The name label's colour is the start of the fade, and it is applied to both labels.
		Color featColor = featNameDisplay.color;

		// With delay 2, after 0.5 s the colour is 75% of the way from clear to the start colour.
		// Color.Lerp clamps the last negative ratio to clear. A delay of 0 skips the loop and
		// destroys the object at once.
		while (currentDelay > 0)
		{
			yield return new WaitForEndOfFrame();
			currentDelay -= Time.deltaTime;
			GetComponent<RectTransform>().Translate(transform.up * Time.deltaTime * speed);
			SetFeatColor(Color.Lerp(Color.clear, featColor, currentDelay / delay));
		}

		Destroy(gameObject);
	}
}
