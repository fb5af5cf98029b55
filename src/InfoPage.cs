/*
 * Builds a static credits screen: a back button near the bottom-left corner and a centred column
 * of labels that runs down from a title near the top. Start does all the layout once. Each label's
 * y comes from the one above it through a running tempY, so adding or reordering a line shifts
 * everything below it. The back button is the only input and goes to the main page. The update and
 * resize handlers registered in the constructor have empty bodies.
 */
using UnityEngine;
using Prime31;

public class InfoPage : Page
{
    public InfoPage()
    {
        ListenForUpdate( HandleUpdate );
        ListenForResize(HandleResize);
    }

    public override void Start()
    {
        FButton backButton = new FButton("BackButton");
        AddChild(backButton);
        // Margins are 2% of half the screen, which is 1% of the full size. For example, a 960-wide
        // screen and a 60-wide sprite give x = 30 + 9.6 = 39.6.
        backButton.x = backButton.sprite.width / 2.0f + Futile.screen.halfWidth * 0.02f;
        backButton.y = backButton.sprite.height / 2.0f + Main.instance.halfHeight * 0.02f;
        backButton.SignalRelease += this.HandleBackButtonSignalRelease;
 
        FLabel titleLabel = new FLabel(Main.instance.kFontName,"Credits");
        titleLabel.x = Futile.screen.halfWidth;
        // The title is top-aligned: its y sits one text height plus 2% of the screen height below
        // the top edge.
        titleLabel.y = Main.instance.height - titleLabel.textRect.height - Main.instance.height * 0.02f;
        titleLabel.color = new Color(0.847f,0.4f,0.11f,1.0f);
        AddChild(titleLabel);
        
        FLabel tempLabel = new FLabel(Main.instance.kFontName,"Artwork/Design");
        // The first heading drops its own height plus 7% of the screen height (a 5% gap and a 2%
        // margin) below the title. Each later line steps down by exactly its own text height.
        float tempY = titleLabel.y - tempLabel.textRect.height - Main.instance.height*0.05f - Main.instance.height * 0.02f;
        tempLabel.x = Futile.screen.halfWidth;
        tempLabel.y = tempY;
        tempLabel.color = Color.yellow;
        AddChild(tempLabel);
        
        tempLabel = new FLabel(Main.instance.kFontName,"Dana Whitfield");
        tempY -= tempLabel.textRect.height;
        tempLabel.x = Futile.screen.halfWidth;
        tempLabel.y = tempY;
        AddChild(tempLabel);

        tempLabel = new FLabel(Main.instance.kFontName,"danawhitfield");
        tempY -= tempLabel.textRect.height;
        tempLabel.x = Futile.screen.halfWidth;
        tempLabel.y = tempY;
        AddChild(tempLabel);

        // The "@" label is right-aligned, and its x is the left edge of the centred handle label
        // on the same row. It reads as a prefix against the handle without moving the handle off
        // centre.
        FLabel atLabel = new FLabel(Main.instance.kFontName,"@");
        atLabel.alignment = FLabelAlignment.Right;
        atLabel.x = tempLabel.x - tempLabel.textRect.width / 2.0f;
        atLabel.y = tempY;
        AddChild(atLabel);

        tempLabel = new FLabel(Main.instance.kFontName,"Programming/Design");
        // The second heading repeats the 7% gap used after the title, measured from the line
        // above.
        tempY -= tempLabel.textRect.height + Main.instance.height*0.02f + Main.instance.height*0.05f;
        tempLabel.x = Futile.screen.halfWidth;
        tempLabel.y = tempY;
        tempLabel.color = Color.yellow;
        AddChild(tempLabel);
        
        tempLabel = new FLabel(Main.instance.kFontName,"Riley Morgan");
        tempY -= tempLabel.textRect.height;
        tempLabel.x = Futile.screen.halfWidth;
        tempLabel.y = tempY;
        AddChild(tempLabel);

        tempLabel = new FLabel(Main.instance.kFontName,"weltania");
        tempY -= tempLabel.textRect.height;
        tempLabel.x = Futile.screen.halfWidth;
        tempLabel.y = tempY;
        AddChild(tempLabel);

        atLabel = new FLabel(Main.instance.kFontName,"@");
        atLabel.alignment = FLabelAlignment.Right;
        atLabel.x = tempLabel.x - tempLabel.textRect.width / 2.0f;
        atLabel.y = tempY;
        AddChild(atLabel);
        
    }

    private void HandleBackButtonSignalRelease(FButton button)
    {
        // Navigates straight to the main page by type, passing null for both extra arguments.
        Main.instance.GoToPage(PageType.MainPage, null, null);
    }
    
    protected void HandleResize(bool wasOrientationChange)
    {       
    }

    protected void HandleUpdate()
    {
    }
}
