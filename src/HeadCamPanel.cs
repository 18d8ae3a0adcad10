/*
 * Shows a live camera preview turned a quarter turn and cropped to the RawImage's aspect, and
 * uploads a frame as a JPG. Awake wires the buttons and starts StartCam, which asks for camera
 * permission and creates front and back WebCamTextures. Each frame, Update reads the active camera
 * into the Texture2D held by rawImage. Shooting passes that texture to the context set by
 * SetContext and posts it. Cancel stops both cameras and hides the panel, and OnEnable restarts
 * the front camera when the panel reopens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeadCamPanel: MonoBehaviour
{
    WebCamTexture frontTexture;
    WebCamTexture backTexture;
    bool isFront=true;
    PersonalCenter context;
    RawImage rawImage;
    Button changeBtn;
    Button shootBtn;
    Button cancelBtn;
    void Awake()
    {
        rawImage = transform.Find("ImgContent/RawImage").GetComponent<RawImage>();
        changeBtn = transform.Find("BottomBox/BtnChange").GetComponent<Button>();
        shootBtn = transform.Find("BottomBox/BtnShoot").GetComponent<Button>();
        cancelBtn = transform.Find("BottomBox/BtnCanel").GetComponent<Button>();
        changeBtn.onClick.AddListener(OnChangeBtnClick);
        shootBtn.onClick.AddListener(OnShootBtnClick);
        cancelBtn.onClick.AddListener(OnCancelBtnClick);

        StartCoroutine(StartCam());
    }

    /// <summary>
    /// Reopening always starts with the front camera; on first enable frontTexture is null until
    /// StartCam creates it.
    /// </summary>
    void OnEnable()
    {
        isFront = true;
        if (frontTexture!=null)
        {
            frontTexture.Play();
            rawImage.color = Color.white;
            ;
        }
    }

    void Update()
    {
        WebCamTexture cam = isFront ? frontTexture:backTexture;
        if (cam==null)
        {
            return;
        }
        
        if (rawImage.texture == null)
        {
            // The 500×500 size is only a starting point; it is resized below to fit the frame.
            rawImage.texture = new Texture2D(500, 500);
        }
        
        Color[] camData = cam.GetPixels();
        int camDataIndex = 0;
        int height = cam.height;
        int width = cam.width;
        // GetPixels returns rows from the bottom up, so filling from row height-1 downward puts
        // the top image row at index 0.
        Color[,] dataBefore = new Color[height, width];

        //左下角到右上角
        for (int i = height - 1; i >= 0; i--)
        {
            for (int j = 0; j < width; j++)
            {
                dataBefore[i, j] = camData[camDataIndex];
                camDataIndex++;
            }
        }

        //中间旋转图转成右下角到左上十字架行数据
        camDataIndex = 0;
        camData = new Color[width * height];

        // The front camera walks columns left to right and the back camera right to left, giving
        // mirror images of each other; each column becomes an output row of height pixels.
        if (isFront)
        {
            for (int j = 0; j < width; j++)
            {
                for (int i = height - 1; i >= 0; i--)
                {
                    camData[camDataIndex] = dataBefore[i, j];
                    camDataIndex++;
                }
            }
        }
        else
        {
            for (int j = width - 1; j >= 0; j--)
            {
                for (int i = height - 1; i >= 0; i--)
                {
                    camData[camDataIndex] = dataBefore[i, j];
                    camDataIndex++;
                }
            }
        }

        //目标Texture与RawImage严格适配
        Texture2D texTarget = rawImage.texture as Texture2D;
        
        // The rotated frame is height wide and width tall, e.g. a 640×480 camera frame becomes
        // 480×640.
        if (texTarget.height != width ||
            texTarget.width != height)
        {
            texTarget.Resize(height, width);
        }
        
        texTarget.SetPixels(0, 0, height, width, camData);
        
        Debug.Log("rawImage size   "+rawImage.rectTransform.rect.width+":"+rawImage.rectTransform.rect.height);
        
        //Texture -> RawImage适配过程，图片会有部分堆积
        //计算原图扣除显示范围后的留白 以及 原图应该展示比例
        float tar = rawImage.rectTransform.rect.width / rawImage.rectTransform.rect.height;
        float rawimg = 1f * texTarget.width / texTarget.height;
        int originX, originY, getWidth, getHeight;

        // Crops the centre to the RawImage aspect; with a 750×750 rect, tar is 1 against 0.75, so
        // a 480×480 area is taken from originY 80.
        if (tar > rawimg)
        {
            getWidth = texTarget.width;
            getHeight = (int) (getWidth / tar);
            originX = 0;
            originY = (int) ((texTarget.height / 2f) - (getHeight / 2f));
        }
        else
        {
            getHeight = texTarget.height;
            getWidth = (int) (getHeight * tar);
            originX = (int) ((texTarget.width / 2f) - (getWidth / 2f));
            originY = 0;
        }
        
        Color[] colors = texTarget.GetPixels(originX, originY, getWidth, getHeight);
        if (texTarget.width != getWidth || texTarget.height != getHeight)
        {
            // The texture shrinks to the crop size, and the next frame resizes it back to the full
            // rotated size before cropping again.
            texTarget.Resize(getWidth, getHeight, TextureFormat.RGB24, false);
        }

        texTarget.SetPixels(colors);
        texTarget.Apply();
        
        Debug.Log("target size   "+texTarget.width+":"+texTarget.height);
    }

    public void SetContext(PersonalCenter context)
    {
        this.context = context;
    }

    IEnumerator StartCam()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        // Retries each frame until permission exists and at least one device is listed; if several
        // devices face the same way, the last one is kept.
        while (true)
        {
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                Debug.Log("webcam found");
                WebCamDevice[] devices = WebCamTexture.devices;
                Debug.Log("webcam count:" + devices.Length);
                if (devices.Length==0)
                {
                    yield return 0;
                    continue;
                }

                for (int i = 0; i < devices.Length; i++)
                {
                    Debug.Log("webcam id:" + i+ "  isFrontFacing:"+devices[i].isFrontFacing);
                    if (devices[i].isFrontFacing)
                    {
                        frontTexture = new WebCamTexture(devices[i].name,500,500);
                        isFront = true;
                        rawImage.color = Color.white;;
                        frontTexture.Play();
                    }
                    else
                    {
                        backTexture = new WebCamTexture(devices[i].name,500,500);
                    }
                }
                break;
            }
            else
            {
                Debug.Log("webcam not found");
            }
            yield return 0;
        }
    }

    private void OnChangeBtnClick()
    {
        // Switches which texture Update reads, stopping the one no longer shown.
        isFront = !isFront;
        if (isFront)
        {
            backTexture.Stop();
            frontTexture.Play();
        }
        else
        {
            frontTexture.Stop();
            backTexture.Play();
        }
    }

    private void OnShootBtnClick()
    {
        // The texture read here is the cropped frame from the last Update; it goes to context.head,
        // and the preview makes a new one. Before the first frame there is nothing to shoot.
        Texture2D img = rawImage.texture as Texture2D;
        if (img == null) return;
        context.head = img;
        rawImage.texture = null;
        // The file name is the current tick count plus .jpg, and context.SetImageHead receives the
        // server's reply.
        MainSceneManager.GetSingleton().WWWPostFileToServer(img.EncodeToJPG(),
            NetMngr.GetSingleton().http + "/kl/app/upload", "file",
            DateTime.Now.Ticks+".jpg", "image/jpg", context.SetImageHead);
        OnCancelBtnClick();
    }
    
    /// <summary>
    /// Resets to the front camera and blacks out the image, so a reopened panel starts clean.
    /// </summary>
    private void OnCancelBtnClick()
    {
        if (backTexture!=null)
        {
            backTexture.Stop();
        }

        if (frontTexture!=null)
        {
            frontTexture.Stop();
        }
        isFront = true;
        rawImage.color = Color.black;
        gameObject.SetActive(false);
    }
}
