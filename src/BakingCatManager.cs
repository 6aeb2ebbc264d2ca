/*
 * Runs a round across the cat, bread and save managers. Start loads the save and applies the
 * current cat and accessory. PlayGame hides the result panel, puts the camera back where Start
 * found it, and resets both managers before starting them. GameOver stops the bread and opens the
 * revive panel, which Revive or showResultPanel then closes.
 */
using UnityEngine;

public class BakingCatManager : MonoBehaviour
{
    public SaveLoad saveLoad;
    public CatManager catManager;
    public BreadManager breadManager;
    public GameObject revivePanel;
    public GameObject resultPanel;

    Vector3 cameraStartPos;

    void Start()
    {
        cameraStartPos = Camera.main.transform.position;
        saveLoad.Load();
        catManager.SetPlayer();
        catManager.SetAcc();
    }

    public void PlayGame()
    {
        resultPanel.SetActive(false);
        Camera.main.transform.position = cameraStartPos;
        catManager.InitScene();
        breadManager.InitScene();
        catManager.PlayGame();
        breadManager.PlayGame();
    }

    public void Revive()
    {
        revivePanel.SetActive(false);
        catManager.RevivePlayer();
        breadManager.ReviveGame();
    }

    public void GameOver()
    {
        breadManager.GameOver();
        revivePanel.SetActive(true);
    }

    public void showResultPanel()
    {
        revivePanel.SetActive(false);

        // The best score only rises; Save runs either way.
        if (catManager.score > saveLoad.bestscore)
            saveLoad.bestscore = catManager.score;

        saveLoad.Save();
        resultPanel.SetActive(true);
    }

    public void CoinUp(int amount)
    {
        saveLoad.CoinUpSave(amount);
    }

    public void purchasedRemoveAds()
    {
        saveLoad.removeAd = true;
        saveLoad.Save();
    }
}
