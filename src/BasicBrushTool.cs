using UnityEngine;
using UnityEngine.UI;

public class BasicBrushTool : BrushTool
{
	[ShowInInspector]
	private float currentBrushSize;

	private Color currentColor;

	private Material painterShader;

	private Vector2 previous;

	private bool wasInsideCanvas;

	private Material cursorShader;

	private RawImage drawImage;

	private RectTransform drawImageTransform;

	private Animator passparnim;

	public AudioSource paintingSound;

	private float currentPaintVolume;

	public float paintFadeTime;

	public float paintVolume = 1f;

	private Vector3 audioPrevMousePos = Vector3.zero;

	private float audioMouseSpeedVolume;

	private Texture2D cursorTexture;

	private RenderTexture cursorBlitTexture;

	private void Awake()
	{
		cursorTexture = new Texture2D(1, 1, TextureFormat.RGBA32, mipChain: false);
	}

	protected override void Start()
	{
		painterShader = new Material(Shader.Find("Hidden/PaintShader"));
	}

	public override void Construct()
	{
		base.Construct();
		cursorShader = new Material(Shader.Find("Hidden/CursorShader"));
	}

	public override void OnCanvasFlipChange(bool isPortrait)
	{
		cursorShader.SetInt("_Flip", isPortrait ? 0 : 1);
		Debug.Log("FLIP!");
	}

	protected override void OnRenderTextureUpdate(RenderTexture tex)
	{
		base.OnRenderTextureUpdate(tex);
	}

	protected override void OnActivate(Animator passparnim)
	{
		this.passparnim = passparnim;
	}

	protected override void OnBrushSizeChange(float newSize)
	{
		currentBrushSize = newSize;
		float scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
		int num = (int)Mathf.Max(newSize * 2f * scaleFactor, 1f);
		if (cursorBlitTexture != null)
		{
			Object.Destroy(cursorBlitTexture);
		}
		cursorBlitTexture = new RenderTexture(num, num, 24);
		cursorTexture.Resize(num, num, TextureFormat.RGBA32, mipChain: false);
	}

	protected override void OnColorChange(Color newColor)
	{
		currentColor = newColor;
	}

	protected override void OnDeactivate()
	{
	}

	protected override void OnDrawUpdate(Vector2 canvasMousePos, Vector2 rectSize, StrokeRecorder strokeRecorder)
	{
		if (Input.GetButtonUp("Fire1"))
		{
			strokeRecorder.DumpStroke();
			if ((bool)paintingSound && paintingSound.isPlaying)
			{
				currentPaintVolume = 0f;
			}
			wasInsideCanvas = false;
		}
		if ((bool)paintingSound)
			paintingSound.volume = Mathf.MoveTowards(paintingSound.volume, currentPaintVolume, 0.8f * Time.deltaTime);
		Vector2 vector = canvasMousePos;
		Rect rect = GetComponent<RectTransform>().rect;
		if (!Input.GetButton("Fire1"))
		{
			previous = Vector2.zero;
			passparnim.SetBool("OnCanvas", false);
		}
		else
		{
			Rect rect2 = new Rect(rect);
			rect2.max += Vector2.one * currentBrushSize;
			rect2.min -= Vector2.one * currentBrushSize;
			if (rect.Contains(vector))
			{
				wasInsideCanvas = true;
			}
			if ((!rect2.Contains(vector) && (!(rect2.Contains(previous) && previous != Vector2.zero) || !wasInsideCanvas)) || !wasInsideCanvas)
			{
				previous = vector;
				return;
			}
			passparnim.SetBool("OnCanvas", true);
			Vector2 vector2 = vector;
			Vector2 vector3 = previous;
			if (!rect.Contains(vector2))
			{
				Vector2 vector4 = Vector3.Project(new Vector2(rect.width, rect.height) - previous, vector2 - previous);
				vector2 = previous + vector4;
			}
			if (!rect.Contains(vector3))
			{
				Vector2 vector5 = Vector3.Project(new Vector2(rect.width, rect.height) - vector, vector3 - vector);
				vector3 = vector + vector5;
			}
			Vector3 vector6 = vector - previous;
			float magnitude = vector6.magnitude;
			magnitude /= Time.deltaTime;
			magnitude = Mathf.Clamp(magnitude / 400f, 0f, 1f);
			audioMouseSpeedVolume = Mathf.MoveTowards(audioMouseSpeedVolume, magnitude, (Mathf.Abs(audioMouseSpeedVolume - magnitude) + 1f) * Time.deltaTime);
			Rect rect3 = new Rect(0f - currentBrushSize, 0f - currentBrushSize, rectSize.x + currentBrushSize * 2f, rectSize.y + currentBrushSize * 2f);
			if (rect3.Contains(canvasMousePos))
			{
				if ((bool)paintingSound)
				{
					currentPaintVolume = audioMouseSpeedVolume * paintVolume;
				}
			}
			else
			{
				currentPaintVolume = 0f;
			}
			if (vector != previous)
			{
				if (previous != Vector2.zero)
				{
					if ((vector - previous).magnitude > 16f)
					{
						DrawLine(vector, 1f);
					}
					else
					{
						DrawLine(vector, 16f);
					}
					RectTransform component = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
					strokeRecorder.UpdateStroke(new Vector2(vector.x * component.sizeDelta.x / (float)canvasTexture.width, vector.y * component.sizeDelta.y / (float)canvasTexture.height));
				}
				else if (rect.Contains(vector))
				{
					DrawDot(vector);
				}
			}
			previous = vector;
		}
	}

	private void LateUpdate()
	{
		if (Input.GetButtonUp("Fire1") && (bool)paintingSound && paintingSound.isPlaying)
		{
			paintingSound.volume = 0f;
			currentPaintVolume = 0f;
			audioMouseSpeedVolume = 0f;
		}
	}

	private void DrawLine(Vector2 current, float uvMultiplier = 1f)
	{
		current.x = Mathf.Round(current.x);
		current.y = Mathf.Round(current.y);
		Rect rect = GetComponent<RectTransform>().rect;
		Vector2 vector = current - previous;
		Vector2 normalized = new Vector2(vector.y, 0f - vector.x).normalized;
		painterShader.SetColor("_BrushColor", currentColor);
		painterShader.SetFloat("_BrushSize", currentBrushSize + 0.5f);
		painterShader.SetFloat("_PixelSize", 1f / (rect.height / uvMultiplier));
		painterShader.SetFloat("_Scale", 1f);
		painterShader.SetVector("_PointA", new Vector2(previous.x / (rect.height / uvMultiplier), previous.y / (rect.height / uvMultiplier)));
		painterShader.SetVector("_PointB", new Vector2(current.x / (rect.height / uvMultiplier), current.y / (rect.height / uvMultiplier)));
		painterShader.SetVector("_LineNorm", vector.normalized);
		painterShader.SetVector("_LinePerpNorm", normalized);
		painterShader.SetFloat("_LineLen", vector.magnitude / (rect.height / uvMultiplier));
		painterShader.SetFloat("_ScaleRatio", rect.width / rect.height);
		painterShader.SetFloat("_UVMultiplier", uvMultiplier);
		if (passparnim.GetBool("Portrait"))
		{
			passparnim.SetFloat("Horizontal", (current.x / rect.width - 0.5f) * 2f);
			passparnim.SetFloat("Vertical", (current.y / rect.height - 0.5f) * 2f);
		}
		else
		{
			passparnim.SetFloat("Horizontal", (0f - (current.y / rect.height - 0.5f)) * 2f);
			passparnim.SetFloat("Vertical", (current.x / rect.width - 0.5f) * 2f);
		}
		RenderTexture temporary = GetTemporary();
		Graphics.Blit(canvasTexture, temporary, painterShader, 0);
		Graphics.Blit(temporary, canvasTexture);
		RenderTexture.ReleaseTemporary(temporary);
	}

	private void DrawDot(Vector2 current)
	{
		Rect rect = GetComponent<RectTransform>().rect;
		painterShader.SetColor("_BrushColor", currentColor);
		painterShader.SetFloat("_BrushSize", currentBrushSize + 0.5f);
		painterShader.SetFloat("_PixelSize", 1f / rect.height);
		painterShader.SetFloat("_Scale", 1f);
		painterShader.SetFloat("_ScaleRatio", rect.width / rect.height);
		painterShader.SetVector("_PointA", new Vector2(current.x / rect.height, current.y / rect.height));
		RenderTexture temporary = GetTemporary();
		Graphics.Blit(canvasTexture, temporary, painterShader, 3);
		Graphics.Blit(temporary, canvasTexture);
		passparnim.SetFloat("Horizontal", (current.x / rect.width - 0.5f) * 2f);
		passparnim.SetFloat("Vertical", (current.y / rect.height - 0.5f) * 2f);
		RenderTexture.ReleaseTemporary(temporary);
	}

	protected override Texture2D GetCursorImage(Vector2 size, Texture2D cursorSample)
	{
		Graphics.Blit(cursorSample, cursorBlitTexture, cursorShader, (cursorBlitTexture.width > 20) ? 0 : 1);
		RenderTexture active = RenderTexture.active;
		RenderTexture.active = cursorBlitTexture;
		cursorTexture.ReadPixels(new Rect(Vector2.zero, size), 0, 0);
		cursorTexture.Apply(updateMipmaps: false);
		RenderTexture.active = active;
		return cursorTexture;
	}
}
