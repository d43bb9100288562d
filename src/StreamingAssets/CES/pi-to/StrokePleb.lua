-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "I've seen this one afore, matey.", "Be that not a copy o' the one next to it?" })
  addCriteria("score.colorComplexity < 0.02", { "A bit dull, arr?", "It be needin' some colour." })
end

bidDialogue = { "I like it, arr! Will ye take me offer?", "That'd look grand in me cabin." }

function onEvaluatePainting(score, res)
  return res
end
